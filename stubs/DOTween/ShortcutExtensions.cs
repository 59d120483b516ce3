// Stand-in for DOTween's shortcut extensions on Transform, RectTransform, UI, audio and sprites (plug-in not available).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub ignores snapping here and in the other shortcuts; DOTween rounds the tweened
        /// values to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(t, () => t.position, v => t.position = v, endValue, duration);
        }
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, false, 0, endValue, duration); }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, false, 1, endValue, duration); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        }
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, true, 0, endValue, duration); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, true, 1, endValue, duration); }

        static Tweener Axis(Transform t, bool local, int axis, float endValue, float duration)
        {
            return DOTween.To(t, () => new[] { (local ? t.localPosition : t.position)[axis] }, v =>
            {
                Vector3 p = local ? t.localPosition : t.position;
                p[axis] = v[0];
                if (local) t.localPosition = p; else t.position = p;
            }, new[] { endValue }, duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(new Vector3(endValue, endValue, endValue), duration); }

        // Jumps numJumps times (jumpPower high) on the way to endValue.
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // DOTween's DOJump returns a Sequence. This stub returns one Tweener whose path lifts
            // Y by jumpPower at the middle of each jump, where f is 0.5 and 4·f·(1−f) is 1.
            Tweener tw = t.DOMove(endValue, duration);
            tw.path = (s, e, k) =>
            {
                float f = k * numJumps - (float)Math.Floor(k * numJumps);
                if (k >= 1f) f = 0f;
                return new[] { s[0] + (e[0] - s[0]) * k, s[1] + (e[1] - s[1]) * k + jumpPower * 4f * f * (1f - f), s[2] + (e[2] - s[2]) * k };
            };
            return tw;
        }

        // Shakes the position around where it starts (vibrato shakes a second, each turning up to `randomness` degrees
        // from the opposite of the last one, weaker towards the end if fadeOut) and ends where it started.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < n - 1; i++)
            {
                float power = fadeOut ? strength * (n - 1 - i) / (n - 1) : strength;
                points[i] = new Vector3((float)Math.Cos(angle * Math.PI / 180), (float)Math.Sin(angle * Math.PI / 180)) * power;
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
            }
            Tweener tw = t.DOMove(Vector3.zero, duration).SetRelative().SetEase(Ease.Linear);
            tw.path = (s, e, k) =>
            {
                if (k >= 1f) return s;
                float seg = k * n;
                int i = (int)seg;
                Vector3 o = Vector3.Lerp(i == 0 ? Vector3.zero : points[i - 1], points[i], seg - i);
                return new[] { s[0] + o.x, s[1] + o.y, s[2] + o.z };
            };
            return tw;
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);
        }
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) { return AnchorAxis(t, 0, endValue, duration); }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) { return AnchorAxis(t, 1, endValue, duration); }

        static Tweener AnchorAxis(RectTransform t, int axis, float endValue, float duration)
        {
            return DOTween.To(t, () => new[] { axis == 0 ? t.anchoredPosition.x : t.anchoredPosition.y }, v =>
            {
                Vector2 p = t.anchoredPosition;
                if (axis == 0) p.x = v[0]; else p.y = v[0];
                t.anchoredPosition = p;
            }, new[] { endValue }, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration) { return Fade(g, () => g.color, c => g.color = c, endValue, duration); }
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) { return Fade(r, () => r.color, c => r.color = c, endValue, duration); }
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) { return Tint(g, () => g.color, c => g.color = c, endValue, duration); }
        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) { return Tint(r, () => r.color, c => r.color = c, endValue, duration); }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return DOTween.To(g, () => new[] { g.alpha }, v => g.alpha = v[0], new[] { endValue }, duration);
        }
        public static Tweener DOFade(this AudioSource s, float endValue, float duration)
        {
            return DOTween.To(s, () => new[] { s.volume }, v => s.volume = v[0], new[] { endValue }, duration);
        }
        public static Tweener DOFillAmount(this Image i, float endValue, float duration)
        {
            return DOTween.To(i, () => new[] { i.fillAmount }, v => i.fillAmount = v[0], new[] { endValue }, duration);
        }

        static Tweener Fade(object target, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            return DOTween.To(target, () => new[] { get().a }, v => { Color c = get(); c.a = v[0]; set(c); }, new[] { endValue }, duration);
        }
        static Tweener Tint(object target, Func<Color> get, Action<Color> set, Color endValue, float duration)
        {
            return DOTween.To(target, () => { Color c = get(); return new[] { c.r, c.g, c.b, c.a }; }, v => set(new Color(v[0], v[1], v[2], v[3])),
                new[] { endValue.r, endValue.g, endValue.b, endValue.a }, duration);
        }

        // Kill (optionally completing first) or complete the running tweens whose target is this component; returns how many.
        public static int DOKill(this Component target, bool complete = false) { return DOTween.ForTarget(target, complete, false); }
        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.ForTarget(target, true, withCallbacks); }
    }
}
