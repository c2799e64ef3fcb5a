// Stand-in for DOTween's ShortcutExtensions (plain: the Transform and Component shortcuts src calls).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Kills the running tweens whose target is this object; returns how many.
        public static int DOKill(this Component target, bool complete = false) => TweenManager.ForTarget(target, t => t.DoKill(complete));

        // Sends the running tweens whose target is this object back to their start and pauses them there.
        public static int DORewind(this Component target) => TweenManager.ForTarget(target, t => t.Rewind());

        /// <summary>
        /// snapping is ignored in this stub, while DOTween rounds the tweened values to integers
        /// when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => To(target, () => target.localPosition.x, v => { Vector3 p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => To(target, () => target.localPosition.y, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration);

        /// <summary>
        /// mode is ignored in this stub, so every rotation behaves as RotateMode.Fast; DOTween also
        /// honours FastBeyond360 and the axis-add modes.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => To(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        /// <summary>
        /// randomness and snapping are ignored in this stub; DOTween uses randomness to vary the
        /// shake direction and snapping to round to integers.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
            => target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
            => Shake(target, () => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, fadeOut);

        internal static Tweener To(object target, Func<float> get, Action<float> set, float endValue, float duration)
            => new TweenerCore<float>(target, get, set, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

        internal static Tweener To(object target, Func<Vector2> get, Action<Vector2> set, Vector2 endValue, float duration)
            => new TweenerCore<Vector2>(target, get, set, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

        internal static Tweener To(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration)
            => new TweenerCore<Vector3>(target, get, set, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

        // RotateMode.Fast: each axis turns the short way round.
        static Tweener Rotate(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration)
            => new TweenerCore<Vector3>(target, get, set, endValue, duration,
                (a, b, t) => a + new Vector3(Shortest(a.x, b.x), Shortest(a.y, b.y), Shortest(a.z, b.z)) * t, null);

        static float Shortest(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        // Random offsets around the start value, smaller and smaller with fadeOut, ending back at the start.
        internal static Tweener Shake(object target, Func<Vector3> get, Action<Vector3> set, float duration, Vector3 strength,
            int vibrato, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            Vector3[] points = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float k = fadeOut ? (n - i) / (float)n : 1f;
                points[i] = new Vector3(UnityEngine.Random.Range(-1f, 1f) * strength.x, UnityEngine.Random.Range(-1f, 1f) * strength.y,
                    UnityEngine.Random.Range(-1f, 1f) * strength.z) * k;
            }
            TweenerCore<Vector3> shake = new TweenerCore<Vector3>(target, get, set, Vector3.zero, duration, (a, b, t) =>
            {
                float f = t * n;
                int i = Math.Min((int)f, n - 1);
                return a + points[i] + (points[i + 1] - points[i]) * (f - i);
            }, (a, b) => a + b);
            shake._isRelative = true;    // end = start + zero
            shake._ease = Ease.Linear;
            return shake;
        }
    }
}
