// Stand-in for DOTween's DOTween class and its tween manager (plain: one hidden updater object drives every tween).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    // The running (root) tweens; nested ones are driven by their sequence.
    internal static class TweenManager
    {
        internal static readonly List<Tween> Tweens = new List<Tween>();
        static TweenUpdater _updater;
        static bool _hadUpdater;

        internal static void Add(Tween t)
        {
            if (_updater == null)
            {
                // The old updater was destroyed (e.g. EngineLoop.Reset): its tweens go with it.
                if (_hadUpdater)
                {
                    foreach (Tween old in Tweens.ToArray()) old.Deactivate();
                    Tweens.Clear();
                }
                GameObject go = new GameObject("[DOTween]");
                _updater = go.AddComponent<TweenUpdater>();
                UnityEngine.Object.DontDestroyOnLoad(go);
                _hadUpdater = true;
            }
            Tweens.Add(t);
        }

        internal static void Update(float dt)
        {
            // Tweens made during this pass start on the next one.
            foreach (Tween t in Tweens.ToArray())
            {
                if (!t._active || t._paused) continue;
                if (t.TargetGone) { t.Deactivate(); continue; }
                try
                {
                    t.Advance(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Deactivate();
                }
                if (t._active && t._complete) t.Deactivate();
            }
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Applies act to the running tweens whose target is this object; returns how many.
        internal static int ForTarget(object target, Action<Tween> act)
        {
            int count = 0;
            foreach (Tween t in Tweens.ToArray())
            {
                if (!t._active || !ReferenceEquals(t._target, target)) continue;
                act(t);
                count++;
            }
            return count;
        }
    }

    internal sealed class TweenUpdater : MonoBehaviour
    {
        void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }
    }
}
