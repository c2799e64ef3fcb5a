// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (plain: the chaining and control calls src makes).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t._ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t._started && t._parent == null) t._delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, t._loopType);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t._started || t._parent != null) return t;
            t._loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t._loopType = loopType;
            return t;
        }

        // The end value becomes start + the given value.
        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (!t._started && !(t is Tweener w && w._isFrom)) t._isRelative = true;
            return t;
        }

        // Starts at the given value and goes to the current one; the target jumps there at once.
        public static T From<T>(this T t) where T : Tweener
        {
            t.SetFrom();
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s._duration, t);
            return s;
        }

        // At the time of the last tween, callback or interval added (an interval's start).
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.LastInsert, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval, false);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval, true);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // complete: jump to the end first (OnComplete fires; a sequence's own callbacks are skipped).
        // A tween inside a sequence is not killed on its own.
        // A null tween is ignored, as DOTween only logs it.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            t.DoKill(complete);
        }
    }
}
