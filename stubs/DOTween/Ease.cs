// Stand-in for DOTween's Ease, LoopType and RotateMode enums and its ease curves (only those src names, plus the default OutQuad).
using System;

namespace DG.Tweening
{
    public enum Ease { Linear, InSine, OutSine, OutQuad, InBack, OutBack, OutBounce }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    internal static class EaseCurve
    {
        const float Overshoot = 1.70158f;

        // Robert Penner's curves, as DOTween uses them; t in 0..1.
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: t -= 1f; return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return -t * (t - 2f);   // OutQuad, DOTween's default ease
            }
        }
    }
}
