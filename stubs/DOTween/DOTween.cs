// Stand-in for DOTween's DOTween class (plug-in not available): creates tweens and advances them each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() { return Register(new Sequence()); }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) { return To(null, getter, setter, endValue, duration); }

        internal static Tweener To(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return To(target, () => V(getter()), v => setter(new Vector3(v[0], v[1], v[2])), V(endValue), duration);
        }
        internal static Tweener To(object target, Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            return To(target, () => V(getter()), v => setter(new Vector2(v[0], v[1])), V(endValue), duration);
        }

        // Completes the running tweens of a target; returns how many.
        public static int Complete(object targetOrId, bool withCallbacks = false) { return ForTarget(targetOrId, true, withCallbacks); }

        /// <summary>
        /// Only the target reference is compared here, unlike DOTween, which also matches
        /// targetOrId against ids set with SetId.
        /// </summary>
        internal static int ForTarget(object target, bool complete, bool withCallbacks)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target)) continue;
                n++;
                if (complete) t.Complete(withCallbacks); else t.Kill();
            }
            return n;
        }

        internal static Tweener To(object target, Func<float[]> get, Action<float[]> set, float[] end, float duration)
        {
            return Register(new Tweener(target, get, set, end, duration));
        }

        static float[] V(Vector3 v) { return new[] { v.x, v.y, v.z }; }
        static float[] V(Vector2 v) { return new[] { v.x, v.y }; }

        static T Register<T>(T t) where T : Tween
        {
            EngineHost.Updated -= Update;
            EngineHost.Updated += Update;
            EngineHost.Resetting -= Clear;
            EngineHost.Resetting += Clear;
            tweens.Add(t);
            return t;
        }

        // Runs once a frame: each tween moves by the frame's scaled (or, with SetUpdate(true), unscaled) time.
        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (t.TargetGone) { t.Kill(); continue; }
                t.elapsed += t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                t.GoTo(t.elapsed, true);
                if (t.finished) t.Kill();
            }
        }

        static void Clear()
        {
            foreach (Tween t in tweens) t.killed = true;
            tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot = 1.70158f) where T : Tween { t.ease = ease; t.overshoot = overshoot; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
    }
}
