// Stand-in for DOTween's UI and Sprite modules (DOTweenModuleUI, DOTweenModuleSprite): the shortcuts src calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        /// <summary>
        /// The snapping argument is ignored here and in the other shortcuts of this stub, so values
        /// are never rounded to whole numbers, unlike DOTween, which snaps them to integers when it
        /// is true.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => ShortcutExtensions.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => ShortcutExtensions.To(target, () => target.anchoredPosition.x,
                v => { Vector2 p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => ShortcutExtensions.To(target, () => target.anchoredPosition.y,
                v => { Vector2 p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; }, endValue, duration);

        // A sequence of numJumps hops of height jumpPower while moving to endValue.
        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps,
            float duration, bool snapping = false)
        {
            if (numJumps < 1) numJumps = 1;
            Sequence s = DOTween.Sequence();
            s._target = target;
            s.Append(new TweenerCore<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue,
                duration, (a, b, t) =>
                {
                    float u = t * numJumps - (int)(t * numJumps);
                    return a + (b - a) * t + new Vector2(0f, jumpPower * 4f * u * (1f - u));
                }, null));
            return s;
        }

        /// <summary>
        /// randomness is ignored in this stub, so each offset is drawn independently per axis;
        /// DOTween uses it to vary the shake direction.
        /// </summary>
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
            => ShortcutExtensions.Shake(target, () => target.anchoredPosition, v => target.anchoredPosition = v, duration,
                new Vector3(strength, strength, 0f), vibrato, fadeOut);

        // Types the string out over the duration, over the text that was there.
        public static Tweener DOText(this Text target, string endValue, float duration)
            => new TweenerCore<string>(target, () => target.text ?? "", v => target.text = v, endValue ?? "", duration, (a, b, t) =>
            {
                int n = System.Math.Clamp((int)System.MathF.Round(b.Length * t), 0, b.Length);
                return b.Substring(0, n) + (n < a.Length ? a.Substring(n) : "");
            }, null);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => ShortcutExtensions.To(target, () => target.fillAmount, v => target.fillAmount = v,
                System.Math.Clamp(endValue, 0f, 1f), duration);

        public static Tweener DOFade(this Image target, float endValue, float duration)
            => ShortcutExtensions.To(target, () => target.color.a,
                v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration);
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => ShortcutExtensions.To(target, () => target.color.a,
                v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration);
    }
}
