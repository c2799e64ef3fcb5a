// Stand-in for DOTween's Tween (plain: a small tween engine on the stand-in's frame clock).
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Base of Tweener and Sequence: delay, loops, callbacks and the move to a point in time.
    public abstract class Tween
    {
        internal object _target;
        internal float _duration;          // one loop
        internal int _loops = 1;           // -1: endless
        internal LoopType _loopType = LoopType.Restart;
        internal float _delay;
        internal Ease _ease = Ease.OutQuad;
        internal bool _isRelative;
        internal TweenCallback _onStart, _onComplete;
        internal Sequence _parent;         // set when the tween is driven by a sequence
        internal bool _active = true;
        internal bool _killing;
        internal bool _started, _complete;
        internal bool _paused;             // rewound: kept at the start until killed
        internal float _elapsed;           // time past the delay, over all loops
        float _delayDone;
        int _cycle;

        internal float FullDuration => _duration <= 0f ? 0f : _loops < 0 ? float.PositiveInfinity : _duration * _loops;

        internal bool TargetGone => _target is UnityEngine.Object o && o == null;

        // Root tweens: one frame of the clock.
        internal void Advance(float dt)
        {
            if (_delayDone < _delay)
            {
                _delayDone += dt;
                if (_delayDone < _delay) return;
                dt = _delayDone - _delay;
                _delayDone = _delay;
            }
            Goto(_elapsed + dt, true);
        }

        // Moves to a time past the delay and applies it. update=false is a jump (Kill(true)):
        // a sequence's own callbacks are then skipped, as in DOTween.
        internal void Goto(float to, bool update)
        {
            if (!_active) return;
            float full = FullDuration;
            if (to > full) to = full;
            if (to < 0f) to = 0f;
            if (!_started)
            {
                _started = true;
                Startup();
                TweenManager.Call(_onStart);
                if (!_active) return;
            }
            int cycle = 0;
            float pos = _duration <= 0f ? 0f : to;
            if (_duration > 0f)
            {
                cycle = (int)(to / _duration);
                pos = to - cycle * _duration;
                if (_loops > 0 && cycle >= _loops) { cycle = _loops - 1; pos = _duration; }
            }
            bool yoyo = _loopType == LoopType.Yoyo;
            for (int guard = 0; _cycle < cycle && guard < 1000; guard++)
            {
                // Finish the current loop, then (Restart) go back to the start quietly.
                Render(yoyo && (_cycle & 1) == 1 ? 0f : _duration, update);
                _cycle++;
                if (!yoyo) Render(0f, false);
                if (!_active) return;
            }
            _cycle = cycle;
            Render(yoyo && (cycle & 1) == 1 ? _duration - pos : pos, update);
            _elapsed = to;
            if (!_active) return;
            bool done = to >= full;
            if (done && !_complete)
            {
                _complete = true;
                TweenManager.Call(_onComplete);
            }
            else if (!done) _complete = false;
        }

        // Back to the start (values as before the first frame), paused there.
        internal void Rewind()
        {
            if (!_active) return;
            if (_started) Goto(0f, false);
            _delayDone = 0f;
            _paused = true;
        }

        internal void DoKill(bool complete)
        {
            if (!_active || _killing || _parent != null) return;
            _killing = true;
            if (complete && _loops >= 0) Goto(FullDuration, false);
            Deactivate();
        }

        internal virtual void Deactivate()
        {
            _active = false;
            if (_parent == null) TweenManager.Tweens.Remove(this);
        }

        // Captures start values when the tween first plays.
        internal abstract void Startup();

        // Applies a position inside one loop (0.._duration, yoyo already mapped).
        internal abstract void Render(float position, bool update);
    }
}
