// Stand-in for DOTween's Tweener (plain: one value moved from a start to an end value).
using System;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal bool _isFrom;

        // From(): the current value becomes the end, and the target jumps to the given value now.
        internal abstract void SetFrom();
    }

    // A tweener over one value type; lerp(start, end, easedTime) gives the value in between.
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> _get;
        readonly Action<T> _set;
        readonly Func<T, T, float, T> _lerp;
        readonly Func<T, T, T> _add;
        readonly T _value;
        T _start, _end;
        bool _valuesSet;

        internal TweenerCore(object target, Func<T> get, Action<T> set, T value, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            _target = target;
            _get = get;
            _set = set;
            _value = value;
            _duration = duration;
            _lerp = lerp;
            _add = add;
            TweenManager.Add(this);
        }

        internal override void SetFrom()
        {
            if (_isFrom || _started || TargetGone) return;
            _isFrom = true;
            _end = _get();
            _start = _isRelative && _add != null ? _add(_end, _value) : _value;
            _valuesSet = true;
            _set(_start);
        }

        internal override void Startup()
        {
            if (_valuesSet || TargetGone) return;
            _valuesSet = true;
            _start = _get();
            _end = _isRelative && _add != null ? _add(_start, _value) : _value;
        }

        internal override void Render(float position, bool update)
        {
            if (!_valuesSet || TargetGone) return;
            if (position >= _duration) _set(_end);
            else if (position <= 0f) _set(_start);
            else _set(_lerp(_start, _end, EaseCurve.Evaluate(_ease, position / _duration)));
        }
    }
}
