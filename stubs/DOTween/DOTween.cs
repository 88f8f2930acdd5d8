// Stand-in for DOTween (namespace DG.Tweening): a small working tween engine covering only what the scripts call
// (StarsIntro, WinPopUp, Wheel). Tweens play by themselves, driven by a MonoBehaviour created on first use.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>OutQuad is the default ease.</summary>
    public enum Ease { OutQuad, OutCubic, OutSine, OutBack }

    public enum LoopType { Restart, Yoyo }

    /// <summary>LocalAxisAdd rotates by the given angles; FastBeyond360 rotates to them, turning as far as they say.</summary>
    public enum RotateMode { FastBeyond360, LocalAxisAdd }

    /// <summary>A running tween: it waits its delay, calls OnStart, then plays and calls OnComplete once at the end.</summary>
    public abstract class Tween
    {
        internal Object target;
        internal bool killed;
        internal float delay;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        private bool started;

        /// <summary>Advances by dt seconds; true once the tween has finished (OnComplete has run).</summary>
        internal bool step(float dt)
        {
            if (!started)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return false;
                }
                dt = -delay;
                started = true;
                if (onStart != null)
                {
                    onStart();
                }
                begin();
            }
            if (!advance(dt))
            {
                return false;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }

        internal virtual bool isDead()
        {
            return killed;
        }

        /// <summary>Takes the start values; runs when the tween really starts, after its delay and OnStart.</summary>
        protected abstract void begin();

        protected abstract bool advance(float dt);
    }

    /// <summary>Tweens one Vector3 value of its target (position, local position, scale or euler angles).</summary>
    public sealed class Tweener : Tween
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly Func<Vector3, Vector3> endFromStart;
        private readonly float duration;
        private Vector3 from;
        private Vector3 to;
        private float elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool isFrom;

        internal Tweener(Object target, float duration, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, Vector3> endFromStart)
        {
            this.target = target;
            this.duration = duration;
            this.getter = getter;
            this.setter = setter;
            this.endFromStart = endFromStart;
        }

        internal override bool isDead()
        {
            return killed || target == null;
        }

        protected override void begin()
        {
            Vector3 current = getter();
            from = isFrom ? endFromStart(current) : current;
            to = isFrom ? current : endFromStart(current);
        }

        protected override bool advance(float dt)
        {
            elapsed += dt;
            float total = duration * loops;
            float t = Math.Min(elapsed, total);
            int loop = duration > 0f ? Math.Min((int)(t / duration), loops - 1) : loops - 1;
            float p = duration > 0f ? Math.Min(t / duration - loop, 1f) : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                p = 1f - p;
            }
            setter(from + (to - from) * evaluate(ease, p));
            return elapsed >= total;
        }

        private static float evaluate(Ease ease, float p)
        {
            float q = 1f - p;
            switch (ease)
            {
                case Ease.OutCubic:
                    return 1f - q * q * q;
                case Ease.OutSine:
                    return (float)Math.Sin(p * Math.PI / 2);
                case Ease.OutBack:
                    const float s = 1.70158f;
                    return 1f - (s + 1f) * q * q * q + s * q * q;
                default:
                    return 1f - q * q;
            }
        }
    }

    /// <summary>Plays its appended tweens one after another.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> tweens = new List<Tween>();
        private int current;

        /// <summary>The tween stops playing on its own and plays in turn within the sequence.</summary>
        public Sequence Append(Tween tween)
        {
            TweenDriver.remove(tween);
            tweens.Add(tween);
            return this;
        }

        internal override bool isDead()
        {
            return killed || tweens.Exists(t => t.isDead());
        }

        protected override void begin()
        {
        }

        protected override bool advance(float dt)
        {
            while (current < tweens.Count)
            {
                if (!tweens[current].step(dt))
                {
                    return false;
                }
                dt = 0f;
                current++;
            }
            return true;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return TweenDriver.add(new Sequence());
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T OnStart<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onStart = action;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        /// <summary>Plays the tween loops times; with Yoyo every second loop plays backwards.</summary>
        public static Tweener SetLoops(this Tweener tween, int loops, LoopType loopType)
        {
            tween.loops = loops;
            tween.loopType = loopType;
            return tween;
        }

        public static Tweener SetEase(this Tweener tween, Ease ease)
        {
            tween.ease = ease;
            return tween;
        }

        /// <summary>Swaps start and end: the tween runs from the given value to the value the target has when it starts.</summary>
        public static Tweener From(this Tweener tween)
        {
            tween.isFrom = true;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform transform, Vector3 endValue, float duration)
        {
            return TweenDriver.add(new Tweener(transform, duration, () => transform.position, v => transform.position = v, start => endValue));
        }

        public static Tweener DOLocalMove(this Transform transform, Vector3 endValue, float duration)
        {
            return TweenDriver.add(new Tweener(transform, duration, () => transform.localPosition, v => transform.localPosition = v, start => endValue));
        }

        public static Tweener DOScale(this Transform transform, float endValue, float duration)
        {
            return TweenDriver.add(new Tweener(transform, duration, () => transform.localScale, v => transform.localScale = v,
                start => new Vector3(endValue, endValue, endValue)));
        }

        public static Tweener DORotate(this Transform transform, Vector3 endValue, float duration, RotateMode mode)
        {
            return TweenDriver.add(new Tweener(transform, duration, () => transform.eulerAngles, v => transform.eulerAngles = v,
                start => mode == RotateMode.LocalAxisAdd ? start + endValue : endValue));
        }

        /// <summary>Stops the transform's tweens without completing them; returns how many were stopped.</summary>
        public static int DOKill(this Transform transform)
        {
            return TweenDriver.kill(transform);
        }
    }

    /// <summary>
    /// Plays the running tweens every frame by Time.deltaTime. Its list dies with its GameObject, so an engine reset
    /// clears all tweens; the next tween creates a new driver.
    /// </summary>
    internal sealed class TweenDriver : MonoBehaviour
    {
        private static TweenDriver instance;
        private readonly List<Tween> tweens = new List<Tween>();

        private static TweenDriver get()
        {
            if (instance == null)
            {
                instance = new GameObject("[DOTween]").AddComponent<TweenDriver>();
            }
            return instance;
        }

        internal static T add<T>(T tween) where T : Tween
        {
            get().tweens.Add(tween);
            return tween;
        }

        internal static void remove(Tween tween)
        {
            get().tweens.Remove(tween);
        }

        internal static int kill(Object target)
        {
            int count = 0;
            foreach (Tween tween in get().tweens)
            {
                if (!tween.killed && !ReferenceEquals(tween.target, null) && tween.target == target)
                {
                    tween.killed = true;
                    count++;
                }
            }
            return count;
        }

        private void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.isDead() || tween.step(Time.deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }
}
