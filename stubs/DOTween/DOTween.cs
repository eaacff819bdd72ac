// Stand-in for DOTween (DG.Tweening): tweens that take a value from where it is when they start to their end value over
// their duration, a step each frame on the engine's player loop (scaled time), with their ease and loops; DOKill stops
// the tweens of a target where they are. A tween whose target object is destroyed is dropped.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public enum Ease
    {
        /// <summary>
        /// Only these two eases exist here; their numbers match DOTween's, but Evaluate eases any
        /// other cast value as OutQuad.
        /// </summary>
        Linear = 1,
        OutQuad = 6,
    }

    public enum LoopType
    {
        Restart = 0,
        Yoyo = 1,
        Incremental = 2,
    }

    public abstract class Tween
    {
        internal object target;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;

        // Advances by deltaTime; returns true once the tween has ended.
        internal abstract bool Step(float deltaTime);

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                default: return -t * (t - 2f);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly float duration;
        T start, end;
        bool started, backwards;
        float elapsed;
        int completedLoops;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            end = endValue;
            this.duration = Math.Max(0f, duration);
            this.lerp = lerp;
        }

        internal override bool Step(float deltaTime)
        {
            if (!started)
            {
                start = getter();
                started = true;
            }
            elapsed += deltaTime;
            while (elapsed >= duration)
            {
                completedLoops++;
                if (loops != -1 && completedLoops >= loops || duration <= 0f)
                {
                    Apply(1f);
                    return true;
                }
                elapsed -= duration;
                if (loopType == LoopType.Yoyo) backwards = !backwards;
                else if (loopType == LoopType.Incremental)
                {
                    T next = lerp(start, end, 2f);
                    start = end;
                    end = next;
                }
            }
            Apply(elapsed / duration);
            return false;
        }

        void Apply(float position)
        {
            float eased = Evaluate(ease, backwards ? 1f - position : position);
            setter(lerp(start, end, eased));
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenRunner.Add(new ValueTweener<float>(getter, setter, endValue, duration, Mathf.LerpUnclamped));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        // -1 loops for ever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == -1 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            var tween = new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.LerpUnclamped);
            tween.target = target;
            return TweenRunner.Add(tween);
        }

        // Stops the target's tweens where they are; returns how many were stopped.
        public static int DOKill(this Component target) => TweenRunner.Kill(target);
    }

    // Runs the live tweens once a frame from EngineLoop.FrameUpdate. Clear is stand-in only (EngineLoop.Reset).
    internal static class TweenRunner
    {
        static readonly List<Tween> running = new List<Tween>();
        static bool hooked;

        internal static T Add<T>(T tween) where T : Tween
        {
            running.Add(tween);
            if (!hooked)
            {
                hooked = true;
                EngineLoop.FrameUpdate += Run;
            }
            return tween;
        }

        internal static int Kill(object target)
        {
            // DOKill reaches this with no complete flag, unlike DOTween's DOKill(complete =
            // false), so a killed tween can never jump to its end value.
            return running.RemoveAll(t => ReferenceEquals(t.target, target));
        }

        internal static void Clear() => running.Clear();

        static void Run()
        {
            foreach (var tween in running.ToArray())
            {
                if (!running.Contains(tween)) continue;
                bool done;
                if (tween.target is UnityEngine.Object o && !o) done = true;
                else
                {
                    try { done = tween.Step(Time.deltaTime); }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        done = true;
                    }
                }
                if (done) running.Remove(tween);
            }
            if (running.Count == 0)
            {
                hooked = false;
                EngineLoop.FrameUpdate -= Run;
            }
        }
    }
}
