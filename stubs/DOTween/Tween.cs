// Stand-in for DOTween's Tween, Tweener and Sequence (plug-in not available).
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only ten of DOTween's eases, so code using others, such as OutCubic, will not
    /// compile against it.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, InQuint, OutBack }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed, overshoot = 1.70158f;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate, isRelative, killed, started, finished;
        internal Sequence parent;
        internal TweenCallback onComplete;

        internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

        // Moves to `position` seconds from the tween's own start (its delay included); at the end it fires OnComplete once.
        internal void GoTo(float position, bool withCallbacks)
        {
            if (finished) return;
            if (TargetGone) { finished = true; return; }
            float local = position - delay;
            if (local < 0) return;
            if (!started) { started = true; Startup(); }
            bool end = local >= duration;
            Render(end ? float.PositiveInfinity : local, withCallbacks);
            if (finished || !end) return;
            finished = true;
            if (onComplete != null) onComplete();
        }

        protected virtual void Startup() { }
        protected abstract void Render(float time, bool withCallbacks);

        // Jumps to the end (OnComplete fires; a sequence's inner callbacks only withCallbacks) and kills the tween.
        public void Complete() { Complete(false); }
        public void Complete(bool withCallbacks)
        {
            if (killed || parent != null) return;
            GoTo(float.PositiveInfinity, withCallbacks);
            Kill();
        }

        /// <summary>
        /// Kill is internal here and takes no complete argument, whereas DOTween offers a public
        /// Kill(bool complete = false) on tweens.
        /// </summary>
        internal void Kill()
        {
            killed = true;
            DOTween.tweens.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly Func<float[]> get;
        readonly Action<float[]> set;
        float[] start, end;
        internal Func<float[], float[], float, float[]> path;

        internal Tweener(object target, Func<float[]> get, Action<float[]> set, float[] end, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration;
        }

        protected override void Startup()
        {
            if (start == null) start = get();
            if (isRelative) { var sum = new float[end.Length]; for (int i = 0; i < sum.Length; i++) sum[i] = start[i] + end[i]; end = sum; }
        }

        protected override void Render(float time, bool withCallbacks)
        {
            float t = time >= duration ? 1f : EaseManager.Evaluate(ease, time / duration, overshoot);
            if (path != null) { set(path(start, end, t)); return; }
            var v = new float[end.Length];
            for (int i = 0; i < v.Length; i++) v[i] = start[i] * (1f - t) + end[i] * t;
            set(v);
        }

        // The tween runs from the given value (relative to the current one if isRelative) to its end value.
        public Tweener From(float fromValue, bool setImmediately = true, bool isRelative = false) { return From(new[] { fromValue }, setImmediately, isRelative); }
        public Tweener From(Vector2 fromValue, bool setImmediately = true, bool isRelative = false) { return From(new[] { fromValue.x, fromValue.y }, setImmediately, isRelative); }
        public Tweener From(Vector3 fromValue, bool setImmediately = true, bool isRelative = false) { return From(new[] { fromValue.x, fromValue.y, fromValue.z }, setImmediately, isRelative); }

        Tweener From(float[] value, bool setImmediately, bool relative)
        {
            float[] current = get();
            start = (float[])current.Clone();
            for (int i = 0; i < Math.Min(start.Length, value.Length); i++) start[i] = (relative ? current[i] : 0f) + value[i];
            if (setImmediately) set(start);
            return this;
        }
    }

    public class Sequence : Tween
    {
        class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }
        readonly List<Item> items = new List<Item>();
        float lastInsert;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) { lastInsert = duration; return Insert(duration, t); }
        public Sequence Join(Tween t) { return Insert(lastInsert, t); }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { Add(new Item { at = duration, callback = callback }); return this; }

        Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.parent = this;
            Add(new Item { at = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.delay + t.duration);
            return this;
        }

        // Kept in time order; items at the same time keep the order they were added in.
        void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at) i--;
            items.Insert(i, item);
        }

        protected override void Render(float time, bool withCallbacks)
        {
            for (int i = 0; i < items.Count && items[i].at <= time && !finished; i++)
            {
                Item item = items[i];
                if (item.tween != null) item.tween.GoTo(time - item.at, withCallbacks);
                else if (!item.done) { item.done = true; if (withCallbacks) item.callback(); }
            }
        }
    }
}
