// Stand-in for the DOTween tween library: the shortcuts and settings that the game calls. Tweens
// advance on the engine's scaled time; every ease is taken as linear, and each tween ends on its
// exact end value.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { InBounce, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public class Tween
    {
        internal object target;
        internal bool killed;
        Func<Vector3> get;
        Action<Vector3> set;
        int axis;
        Vector3 from, to;
        float duration, delay, elapsed;
        int loops = 1;
        LoopType loopType;
        bool relative, started;
        Action onStart, onComplete;

        /// <summary>axis is the one component that the tween drives, or -1 for all three.</summary>
        internal Tween(object target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration, int axis = -1)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.to = to;
            this.duration = duration;
            this.axis = axis;
            DOTween.tweens.Add(this);
        }

        /// <summary>
        /// A loop count of -1 is not taken as infinite here, unlike DOTween; the tween completes on
        /// its first step past the delay.
        /// </summary>
        public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart) { this.loops = loops; this.loopType = loopType; return this; }
        public Tween SetRelative(bool isRelative = true) { relative = isRelative; return this; }
        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        /// <summary>
        /// The ease is ignored, so every tween runs linearly, unlike DOTween, which applies it.
        /// </summary>
        public Tween SetEase(Ease ease) => this;
        public Tween OnStart(Action action) { onStart = action; return this; }
        public Tween OnComplete(Action action) { onComplete = action; return this; }

        /// <summary>Puts the target at the given value at once and tweens back to where it was.</summary>
        public Tween From()
        {
            Vector3 back = get();
            Apply(to);
            to = back;
            return this;
        }

        void Apply(Vector3 v)
        {
            if (axis < 0)
            {
                set(v);
                return;
            }
            Vector3 current = get();
            current[axis] = v[axis];
            set(current);
        }

        /// <summary>Returns true once the last loop is done.</summary>
        internal bool Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
                return false;
            if (!started)
            {
                started = true;
                from = get();
                if (relative)
                    to += from;
                onStart?.Invoke();
            }
            float run = Math.Min(elapsed - delay, duration * loops);
            int loop = duration > 0 ? Math.Min((int)(run / duration), loops - 1) : loops - 1;
            float t = duration > 0 ? Math.Min((run - loop * duration) / duration, 1) : 1;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                t = 1 - t;
            Apply(t >= 1 ? to : t <= 0 ? from : from + (to - from) * t);
            if (run < duration * loops)
                return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();

        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToArray())
                if (!t.killed && t.Step(dt))
                {
                    t.killed = true;
                    tweens.Remove(t);
                }
        }
    }

    public static class ShortcutExtensions
    {
        public static void DOKill(this Component target)
        {
            foreach (var t in DOTween.tweens.FindAll(t => t.target == (object)target))
                t.killed = true;
            DOTween.tweens.RemoveAll(t => t.killed);
        }

        public static Tween DOScale(this Transform t, float endValue, float duration)
            => new Tween(t, () => t.localScale, v => t.localScale = v, Vector3.one * endValue, duration);
        public static Tween DOMove(this Transform t, Vector3 endValue, float duration)
            => new Tween(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tween DOMoveX(this Transform t, float endValue, float duration)
            => new Tween(t, () => t.position, v => t.position = v, new Vector3(endValue, 0), duration, 0);
        public static Tween DOMoveY(this Transform t, float endValue, float duration)
            => new Tween(t, () => t.position, v => t.position = v, new Vector3(0, endValue), duration, 1);
        public static Tween DOLocalMove(this Transform t, Vector3 endValue, float duration)
            => new Tween(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static Tween DOLocalMoveY(this Transform t, float endValue, float duration)
            => new Tween(t, () => t.localPosition, v => t.localPosition = v, new Vector3(0, endValue), duration, 1);
        /// <summary>
        /// The mode is ignored and Euler components are interpolated linearly, whereas DOTween's
        /// Fast mode takes the shortest rotation.
        /// </summary>
        public static Tween DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => new Tween(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
        public static Tween DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => new Tween(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);
        public static Tween DOIntensity(this Light l, float endValue, float duration)
            => new Tween(l, () => new Vector3(l.intensity, 0), v => l.intensity = v.x, new Vector3(endValue, 0), duration);
    }
}
