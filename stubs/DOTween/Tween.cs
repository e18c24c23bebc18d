// Stand-in for DOTween's tween core (DG.Tweening, DG.Tweening.Core, DG.Tweening.Plugins.Options): tweens
// advanced by the engine frame loop (EngineLoop.onTweens). Delay, duration, value from start to end (relative
// adds), loops (-1 endless; Restart, Yoyo, Incremental), OnComplete after the last loop. Eases are accepted and
// the maths is linear. A tween whose UnityEngine.Object target has been destroyed is dropped silently.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        InSine,
        OutSine,
        InOutSine,
        OutBack,
        OutBounce,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental,
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
    }

    public enum AxisConstraint
    {
        None,
        Y,
    }

    public delegate void TweenCallback();

    // A tween works on its value as float components (a Vector3 is 3, a Color 4, a float 1).
    public abstract class Tween
    {
        static readonly List<Tween> sTweens = new List<Tween>();

        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative, wrapAngles;
        internal TweenCallback onComplete;

        internal Func<float[]> getter;
        internal Action<float[]> setter;
        internal float[] endValue;

        float mElapsed;
        int mLoop;
        bool mStarted;
        float[] mStart, mChange;

        static Tween()
        {
            EngineLoop.onTweens += Advance;
        }

        internal void Add()
        {
            sTweens.Add(this);
        }

        static void Advance(float deltaTime)
        {
            foreach (Tween t in sTweens.ToArray())
            {
                if (sTweens.Contains(t)) t.Update(deltaTime);
            }
        }

        void Update(float deltaTime)
        {
            if (target is UnityEngine.Object o && !o)
            {
                sTweens.Remove(this);
                return;
            }
            mElapsed += deltaTime;
            if (mElapsed < delay) return;
            Startup();
            float time = mElapsed - delay;
            mLoop = duration > 0f ? (int)(time / duration) : 0;
            if (duration <= 0f || (loops >= 0 && mLoop >= loops))
            {
                Finish();
                return;
            }
            Apply(mLoop, (time - mLoop * duration) / duration);
        }

        // The start value is taken when the delay has passed, as the tween begins.
        void Startup()
        {
            if (mStarted) return;
            mStarted = true;
            mStart = getter();
            mChange = new float[mStart.Length];
            for (int i = 0; i < mStart.Length; i++)
            {
                float change = relative ? endValue[i] : endValue[i] - mStart[i];
                // The shortest way round, as a rotation that is not beyond 360 takes.
                if (wrapAngles && !relative) change = ((change % 360f) + 540f) % 360f - 180f;
                mChange[i] = change;
            }
        }

        // position is within the loop (0..1); Yoyo runs odd loops backwards, Incremental adds a change per loop.
        void Apply(int loop, float position)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) position = 1f - position;
            float steps = (loopType == LoopType.Incremental ? loop : 0) + position;
            var value = new float[mStart.Length];
            for (int i = 0; i < value.Length; i++) value[i] = mStart[i] + mChange[i] * steps;
            setter(value);
        }

        // Applies the end of the last loop (of the current one when endless), drops the tween, then OnComplete.
        void Finish()
        {
            Startup();
            Apply(loops >= 0 ? loops - 1 : mLoop, 1f);
            sTweens.Remove(this);
            if (onComplete == null) return;
            try
            {
                onComplete();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in sTweens.ToArray())
            {
                if (!Equals(t.target, target) || !sTweens.Contains(t)) continue;
                count++;
                if (complete) t.Finish();
                else sTweens.Remove(t);
            }
            return count;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        // The curve is accepted; values move linearly.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            return t.SetRelative(true);
        }

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
    }

    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public abstract void DOPlay();
        public abstract void DOKill();
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions
    {
    }

    public struct FloatOptions
    {
    }

    public struct NoOptions
    {
    }

    public struct QuaternionOptions
    {
    }

    public struct VectorOptions
    {
    }
}
