// Stand-in for DOTween (DG.Tweening): the settings (generic, so chains keep their type) and controls the game calls.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        // -1 loops until killed; each loop restarts from the start value.
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween { t.updateType = updateType; return t; }
    }

    public static class TweenExtensions
    {
        // Stops the tween; with complete it first jumps to the end and fires OnComplete. A no-op on a finished tween.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.alive) return;
            if (complete) t.Complete();
            else t.alive = false;
        }

        // Reads the start value now (for a path: builds the path from the current position).
        public static void ForceInit(this Tween t) => t.Init();

        public static float PathLength(this Tween t)
        {
            Vector3[] pts = t.PathGetDrawPoints(((PathTweener)t).resolution);
            float len = 0f;
            for (int i = 1; i < pts.Length; i++) len += Vector3.Distance(pts[i - 1], pts[i]);
            return len;
        }

        // Points along the path: subdivisionsXSegment per segment, both ends included.
        public static Vector3[] PathGetDrawPoints(this Tween t, int subdivisionsXSegment = 10)
        {
            PathTweener p = (PathTweener)t;
            p.Init();
            int n = (p.points.Length - 1) * subdivisionsXSegment;
            Vector3[] pts = new Vector3[n + 1];
            for (int i = 0; i <= n; i++) pts[i] = p.At((float)i / subdivisionsXSegment);
            return pts;
        }
    }
}
