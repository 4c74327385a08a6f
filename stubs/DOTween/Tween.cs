// Stand-in for DOTween (DG.Tweening): a small tween runner on EngineLoop.TweenUpdate (scaled time); no sequences, no Yoyo.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Same members and integer values as DOTween's enum (scenes store eases as ints).
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public enum PathType { Linear, CatmullRom }
    /// <summary>
    /// Only Ignore exists here, and DOPath never reads the mode; DOTween's enum also has Full3D,
    /// TopDown2D and Sidescroller2D.
    /// </summary>
    public enum PathMode { Ignore }
    // There is one tween hook per frame, so Late tweens run in it too.
    public enum UpdateType { Normal, Late }

    public abstract class Tween
    {
        static readonly List<Tween> running = new List<Tween>();

        public float timeScale = 1f;
        internal object target;
        internal float duration, delay, position;
        internal int loops = 1, loopsDone;
        internal Ease ease = Ease.OutQuad;
        internal UpdateType updateType;
        internal TweenCallback onComplete;
        internal bool alive = true, started;

        static Tween()
        {
            EngineLoop.TweenUpdate += (dt, unscaledDt) =>
            {
                foreach (Tween t in running.ToArray()) if (t.alive) t.Step(dt);
                running.RemoveAll(t => !t.alive);
            };
            EngineLoop.Resetting += () =>
            {
                foreach (Tween t in running) t.alive = false;
                running.Clear();
            };
        }

        protected Tween() { running.Add(this); }

        // Reads the start value (at the end of the delay) and prepares the interpolation.
        internal abstract void Startup();
        // Sets the target for an eased progress (0 = start, 1 = end; may overshoot).
        internal abstract void Apply(float eased);

        internal void Init()
        {
            if (!started) { started = true; Startup(); }
        }

        void Step(float dt)
        {
            if (target is UnityEngine.Object o && o == null) { alive = false; return; }
            float d = dt * timeScale;
            if (delay > 0f)
            {
                delay -= d;
                if (delay > 0f) return;
                d = -delay;
                delay = 0f;
            }
            Init();
            position += d;
            if (position < duration) { Apply(Evaluate(ease, position / duration)); return; }
            if (loops < 0 || ++loopsDone < loops)
            {
                position = duration > 0f ? position % duration : 0f;
                Apply(Evaluate(ease, duration > 0f ? position / duration : 1f));
                return;
            }
            Complete();
        }

        internal void Complete()
        {
            Init();
            alive = false;
            Apply(1f);
            onComplete?.Invoke();
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in running.ToArray())
                if (t.alive && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }

        internal static float Evaluate(Ease e, float t)
        {
            if (t >= 1f) return 1f;
            if (e == Ease.Unset) e = Ease.OutQuad;
            // Flash, InFlash, OutFlash and InOutFlash fall through to linear here, unlike DOTween,
            // where they flash back and forth.
            if (e < Ease.InSine || e > Ease.InOutBounce) return t;
            int family = (e - Ease.InSine) / 3, kind = (e - Ease.InSine) % 3;
            if (kind == 0) return In(family, t);
            if (kind == 1) return 1f - In(family, 1f - t);
            return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
        }

        // The "In" curve of each family (Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back, Bounce).
        static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case 1: case 2: case 3: case 4: return MathF.Pow(t, family + 1);
                case 5: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
                case 6: return 1f - MathF.Sqrt(1f - t * t);
                case 7: return t <= 0f ? 0f : -MathF.Pow(2f, 10f * t - 10f) * MathF.Sin((10f * t - 10.75f) * 2f * MathF.PI / 3f);
                case 8: return 2.70158f * t * t * t - 1.70158f * t * t;
                default: return 1f - OutBounce(1f - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> setup;
        Action<float> set;

        internal override void Startup() => set = setup();
        internal override void Apply(float eased) => set(eased);
    }

    // A tween along a path through the target's position and the waypoints.
    class PathTweener : Tweener
    {
        internal Vector3[] points;
        internal PathType type;
        internal int resolution;

        internal Vector3 At(float u)
        {
            int segs = points.Length - 1;
            int i = Math.Min((int)u, segs - 1);
            float f = u - i;
            Vector3 p1 = points[i], p2 = points[i + 1];
            if (type == PathType.Linear) return p1 + (p2 - p1) * f;
            Vector3 p0 = points[Math.Max(i - 1, 0)], p3 = points[Math.Min(i + 2, segs)];
            return (p1 * 2f + (p2 - p0) * f + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (f * f) + (p1 * 3f - p0 - p2 * 3f + p3) * (f * f * f)) * 0.5f;
        }
    }
}
