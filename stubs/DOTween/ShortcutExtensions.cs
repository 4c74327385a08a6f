// Stand-in for DOTween (DG.Tweening): the DO* shortcuts the game calls; each reads its start value when its delay ends.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener To(object target, float duration, Func<Action<float>> setup, Ease ease = Ease.OutQuad) =>
            new Tweener { target = target, duration = duration, setup = setup, ease = ease };

        static float L(float a, float b, float p) => a + (b - a) * p;
        static Vector3 L(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
        static Color Alpha(Color c, float a) => new Color(c.r, c.g, c.b, a);
        static Quaternion Euler(Vector3 e) => Quaternion.Euler(e.x, e.y, e.z);
        static float Wrap(float deg) { deg %= 360f; return deg > 180f ? deg - 360f : deg < -180f ? deg + 360f : deg; }

        // Oscillates vibrato half-waves with a linear decay; the backward swings are scaled by elasticity; 0 at both ends.
        static float Punch(float p, int vibrato, float elasticity)
        {
            if (p >= 1f) return 0f;
            float s = MathF.Sin(p * vibrato * MathF.PI) * (1f - p);
            return s < 0f ? s * elasticity : s;
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            To(t, duration, () => { Vector3 a = t.position; return p => t.position = L(a, endValue, p); });

        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            To(t, duration, () =>
            {
                float a = t.position.y;
                return p => { Vector3 v = t.position; t.position = new Vector3(v.x, L(a, endValue, p), v.z); };
            });

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            To(t, duration, () => { Vector3 a = t.localPosition; return p => t.localPosition = L(a, endValue, p); });

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            To(t, duration, () =>
            {
                float a = t.localPosition.y;
                return p => { Vector3 v = t.localPosition; t.localPosition = new Vector3(v.x, L(a, endValue, p), v.z); };
            });

        // Turns the short way from the current euler angles to endValue.
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            To(t, duration, () =>
            {
                Vector3 a = t.rotation.eulerAngles;
                Vector3 d = new Vector3(Wrap(endValue.x - a.x), Wrap(endValue.y - a.y), Wrap(endValue.z - a.z));
                return p => t.rotation = Euler(a + d * p);
            });

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) =>
            To(t, duration, () =>
            {
                Vector3 a = t.localRotation.eulerAngles;
                Vector3 d = new Vector3(Wrap(endValue.x - a.x), Wrap(endValue.y - a.y), Wrap(endValue.z - a.z));
                return p => t.localRotation = Euler(a + d * p);
            });

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            To(t, duration, () => { Vector3 a = t.localScale; return p => t.localScale = L(a, endValue, p); });

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
            To(t, duration, () =>
            {
                float a = t.localScale.x;
                return p => { Vector3 v = t.localScale; t.localScale = new Vector3(L(a, endValue, p), v.y, v.z); };
            });

        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            To(t, duration, () =>
            {
                float a = t.localScale.y;
                return p => { Vector3 v = t.localScale; t.localScale = new Vector3(v.x, L(a, endValue, p), v.z); };
            });

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            To(t, duration, () => { Vector3 a = t.localScale; return p => t.localScale = a + punch * Punch(p, vibrato, elasticity); }, Ease.Linear);

        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            To(t, duration, () =>
            {
                Vector3 a = t.localRotation.eulerAngles;
                return p => t.localRotation = Euler(a + punch * Punch(p, vibrato, elasticity));
            }, Ease.Linear);

        // Moves the world position along a path that starts at the current position; resolution sets the samples per segment
        // used to measure PathLength.
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            PathTweener tw = new PathTweener { target = t, duration = duration, type = pathType, resolution = Math.Max(resolution, 1) };
            tw.setup = () =>
            {
                tw.points = new Vector3[path.Length + 1];
                tw.points[0] = t.position;
                path.CopyTo(tw.points, 1);
                // Each waypoint segment gets an equal share of the duration whatever its length,
                // unlike DOTween, which moves at a constant speed along the whole path; pathMode
                // is not read.
                return p => t.position = tw.At(p * path.Length);
            };
            return tw;
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            To(t, duration, () =>
            {
                Vector2 a = t.anchoredPosition;
                return p => t.anchoredPosition = new Vector2(L(a.x, endValue.x, p), L(a.y, endValue.y, p));
            });

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration) =>
            To(t, duration, () =>
            {
                float a = t.anchoredPosition.y;
                return p => t.anchoredPosition = new Vector2(t.anchoredPosition.x, L(a, endValue, p));
            });

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            To(g, duration, () => { float a = g.color.a; return p => g.color = Alpha(g.color, L(a, endValue, p)); });

        public static Tweener DOFade(this SpriteRenderer s, float endValue, float duration) =>
            To(s, duration, () => { float a = s.color.a; return p => s.color = Alpha(s.color, L(a, endValue, p)); });

        public static Tweener DOFillAmount(this Image i, float endValue, float duration) =>
            To(i, duration, () => { float a = i.fillAmount; return p => i.fillAmount = L(a, endValue, p); });

        public static Tweener DOOrthoSize(this Camera c, float endValue, float duration) =>
            To(c, duration, () => { float a = c.orthographicSize; return p => c.orthographicSize = L(a, endValue, p); });

        // Kills every running tween whose target is this component.
        public static int DOKill(this Component target, bool complete = false) => Tween.KillTarget(target, complete);
    }
}
