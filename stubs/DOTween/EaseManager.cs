// Stand-in for DOTween's easing functions (plug-in not available).
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        // Eased progress for t in [0, 1].
        public static float Evaluate(Ease ease, float t, float overshoot)
        {
            // Takes progress already divided by duration, where DOTween's Evaluate takes elapsed
            // time and duration.
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutBack: t -= 1f; return 1f + (overshoot + 1f) * t * t * t + overshoot * t * t;
                default: return t;
            }
        }
    }
}
