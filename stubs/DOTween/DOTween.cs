// A small working replacement for the DOTween tween library: float tweens of alpha and of plain values, run
// each frame by an updater behaviour of their own, with delay, start and complete callbacks, and kill.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public class Tweener
    {
        internal object target;
        internal bool killed;
        readonly Func<float> getter;
        readonly Action<float> setter;
        readonly float endValue, duration;
        float delay, elapsed, startValue;
        bool started;
        TweenCallback onStart, onComplete;

        internal Tweener(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            DOTween.Add(this);
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener OnStart(TweenCallback action)
        {
            onStart = action;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        // Reads the start value once the delay is over, then moves to the end value and completes.
        internal void Step(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                startValue = getter();
                onStart?.Invoke();
            }
            float t = duration > 0 ? Mathf.Clamp01((elapsed - delay) / duration) : 1;
            // Values move linearly in this stub. DOTween's default ease is OutQuad, so there a
            // tween is further along at the same elapsed time.
            setter(t < 1 ? startValue + (endValue - startValue) * t : endValue);
            if (t >= 1 && !killed)
            {
                killed = true;
                onComplete?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();
        static DOTweenComponent updater;

        internal static void Add(Tweener tween)
        {
            if (!updater)
            {
                tweens.Clear();
                updater = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.killed)
                {
                    tween.Step(deltaTime);
                }
            }
            tweens.RemoveAll(tween => tween.killed);
        }

        /// <summary>Stops every tween of the target without completing it; returns how many.</summary>
        public static int Kill(object target)
        {
            var killed = tweens.Where(tween => !tween.killed && tween.target == target).ToList();
            killed.ForEach(tween => tween.killed = true);
            return killed.Count;
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(null, () => from, value => onVirtualUpdate(value), to, duration);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, () => target.alpha, value => target.alpha = value, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return new Tweener(target, () => target.color.a, value => target.color.a = value, endValue, duration);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return new Tweener(target, () => target.color.a, value => target.color.a = value, endValue, duration);
        }

        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }
    }
}
