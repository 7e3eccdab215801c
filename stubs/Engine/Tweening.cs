// Stand-in for the DOTween tweening plug-in: fades, floats and moves that advance in the frame
// loop, with ease, loops that restart from the start value, and a completion callback. Tweens may
// be started from any thread; one whose target is destroyed stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { OutQuad, InOutSine, InOutCirc }

    public delegate void TweenCallback();

    public class Tweener
    {
        static readonly List<Tweener> running = new List<Tweener>();

        readonly UnityEngine.Object target;
        readonly Func<float> getter;
        readonly Action<float> setter;
        readonly float endValue, duration;
        float startValue, elapsed;
        bool started;
        int loops = 1, loopsDone;
        Ease ease;
        TweenCallback onComplete;

        internal Tweener(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            lock (running) running.Add(this);
        }

        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }

        /// <summary>
        /// A negative count such as -1 ends the tween after one pass here, whereas in DOTween -1
        /// loops forever.
        /// </summary>
        public Tweener SetLoops(int loops) { this.loops = loops; return this; }

        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

        internal static void Advance(float deltaTime)
        {
            List<Tweener> now;
            lock (running) now = running.ToList();
            foreach (Tweener t in now)
            {
                try { t.Step(deltaTime); }
                catch (Exception e) { Remove(t); EngineLoop.Report(e); }
            }
        }

        internal static void KillAll() { lock (running) running.Clear(); }

        static void Remove(Tweener t) { lock (running) running.Remove(t); }

        void Step(float deltaTime)
        {
            if (target == null)
            {
                Remove(this);
                return;
            }
            if (!started)
            {
                startValue = getter();
                started = true;
            }
            elapsed += deltaTime;
            float p = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            setter(startValue + (endValue - startValue) * Eased(p));
            if (p < 1) return;
            if (++loopsDone < loops)
            {
                elapsed = 0;
                setter(startValue);
                return;
            }
            Remove(this);
            if (onComplete != null) onComplete();
        }

        float Eased(float p)
        {
            switch (ease)
            {
                case Ease.InOutSine: return (float)(1 - Math.Cos(Math.PI * p)) / 2;
                case Ease.InOutCirc:
                    return p < 0.5f ? (float)(1 - Math.Sqrt(1 - 4 * p * p)) / 2 : (float)(Math.Sqrt(1 - Math.Pow(2 - 2 * p, 2)) + 1) / 2;
                default: return 1 - (1 - p) * (1 - p);
            }
        }
    }

    public static class TweenShortcuts
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, () => target.color.a, v => target.color.a = v, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return new Tweener(target, () => target.color.a, v => target.color.a = v, endValue, duration);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return new Tweener(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => target.localPosition.x, v => target.localPosition.x = v, endValue, duration);
        }
    }
}
