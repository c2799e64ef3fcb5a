// Stand-in for DOTween's Sequence (plain: tweens and callbacks placed on one timeline).
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        // One timeline entry: a nested tween or a callback, at a position.
        sealed class Item
        {
            public float Position;
            public Tween Tween;
            public TweenCallback Callback;
        }

        readonly List<Item> _items = new List<Item>();
        float _lastInsert;
        float _position;
        bool _fresh = true;    // callbacks at the current position have not fired yet

        internal Sequence()
        {
            _ease = Ease.Linear;
            TweenManager.Add(this);
        }

        internal void Insert(float at, Tween t)
        {
            if (t == null || t._parent != null || t == this) return;
            TweenManager.Tweens.Remove(t);
            t._parent = this;
            if (t._loops < 0) t._loops = 1;     // endless loops are not allowed inside a sequence
            _lastInsert = at;
            at += t._delay;
            t._delay = 0f;
            _items.Add(new Item { Position = at, Tween = t });
            if (at + t.FullDuration > _duration) _duration = at + t.FullDuration;
        }

        internal void AddInterval(float interval, bool prepend)
        {
            _lastInsert = prepend ? 0f : _duration;
            _duration += interval;
            if (prepend) foreach (Item item in _items) item.Position += interval;
        }

        internal void AddCallback(TweenCallback callback)
        {
            _lastInsert = _duration;
            _items.Add(new Item { Position = _duration, Callback = callback });
        }

        internal float LastInsert => _lastInsert;

        internal override void Startup()
        {
        }

        /// <summary>
        /// The playhead goes straight to child times and _ease is never read, so SetEase on a
        /// sequence changes nothing in this stub, unlike DOTween, which eases the whole timeline.
        /// </summary>
        internal override void Render(float to, bool update)
        {
            float from = _position;
            _position = to;
            if (to >= from)
            {
                bool inclusive = _fresh;
                _fresh = false;
                for (int i = 0; i < _items.Count && _active; i++)
                {
                    Item item = _items[i];
                    if (item.Tween == null)
                    {
                        if (update && item.Position <= to && (item.Position > from || inclusive && item.Position == from))
                            TweenManager.Call(item.Callback);
                    }
                    else if (item.Position <= to || item.Tween._started) MoveChild(item, to, update);
                }
            }
            else
            {
                for (int i = _items.Count - 1; i >= 0 && _active; i--)
                {
                    Item item = _items[i];
                    if (item.Tween == null)
                    {
                        if (update && item.Position >= to && item.Position < from) TweenManager.Call(item.Callback);
                    }
                    else if (item.Tween._started) MoveChild(item, to, update);
                }
                if (!update && to <= 0f) _fresh = true;
            }
        }

        static void MoveChild(Item item, float to, bool update)
        {
            Tween t = item.Tween;
            float local = to >= item.Position + t.FullDuration ? t.FullDuration : to - item.Position;
            if (local < 0f) local = 0f;
            if (t._started && local == t._elapsed) return;
            t.Goto(local, update);
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (Item item in _items)
                if (item.Tween != null) item.Tween.Deactivate();
        }
    }
}
