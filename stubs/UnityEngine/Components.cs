// Stand-in for UnityEngine components and assets: orthographic Camera, overlay Canvas, renderers, audio and particles (state only, no output), 2D colliders and raycasts.
using System;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        public Vector3 ViewportToWorldPoint(Vector3 p) =>
            transform.position + transform.rotation * new Vector3((p.x - 0.5f) * 2f * orthographicSize * aspect, (p.y - 0.5f) * 2f * orthographicSize, p.z);
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
    }

    /// <summary>A root canvas is a Screen Space Overlay canvas: centred on the screen in pixels, scaled by its CanvasScaler.</summary>
    [RequireComponent(typeof(RectTransform))]
    public partial class Canvas : Behaviour
    {
        internal void Layout()
        {
            var rt = (RectTransform)transform;
            var scaler = GetComponent<UI.CanvasScaler>();
            float s = scaler is null ? 1f : scaler.ScaleFactor();
            rt.m_LocalPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            rt.m_LocalRotation = Quaternion.identity;
            rt.m_LocalScale = new Vector3(s, s, s);
            rt.m_SizeDelta = new Vector2(Screen.width / s, Screen.height / s);
        }
    }

    public static partial class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam is null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            float z = rect.position.z;
            var world = cam is null ? new Vector3(screenPoint.x, screenPoint.y, z)
                                    : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, z - cam.transform.position.z));
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    public partial class Sprite : Object { }

    public partial class SpriteRenderer : Component
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public partial class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public partial class AudioClip : Object { }

    /// <summary>No sound: remembers the clip, settings and whether it is playing (until Stop or Pause).</summary>
    public partial class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f;
        [SerializeField] bool m_Loop;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = value; }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// In Unity, isPlaying turns false once a non-looping clip reaches its end. Here no
        /// playback time passes, so it stays true after Play.
        /// </summary>
        public void Play() { isPlaying = !(m_Clip is null); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = !(m_Clip is null); }
        /// <summary>
        /// The body is empty, so the clip and volumeScale are ignored; Unity plays the clip once
        /// over whatever the source is playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    internal struct Bounds2
    {
        public Vector2 min, max;
        public bool Overlaps(Bounds2 o) => min.x <= o.max.x && o.min.x <= max.x && min.y <= o.max.y && o.min.y <= max.y;

        public bool Ray(Vector2 o, Vector2 d, out float t)
        {
            float t0 = 0, t1 = float.PositiveInfinity;
            t = 0;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = i == 0 ? min.x : min.y, hi = i == 0 ? max.x : max.y;
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float a = (lo - oi) / di, b = (hi - oi) / di;
                t0 = Math.Max(t0, Math.Min(a, b));
                t1 = Math.Min(t1, Math.Max(a, b));
            }
            t = t0;
            return t0 <= t1;
        }
    }

    public abstract partial class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        internal abstract Bounds2 WorldBounds();
    }

    public partial class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set => m_Size = value; }

        /// <summary>
        /// Unity tests the rotated box itself. Here a rotated box becomes the axis-aligned
        /// rectangle around its four corners, so overlaps and raycasts also hit that rectangle's
        /// empty corners. Corner k takes x from k % 2 and y from k / 2; for example, k = 3 gives
        /// offset + (0.5, 0.5) * size.
        /// </summary>
        internal override Bounds2 WorldBounds()
        {
            var b = new Bounds2 { min = Vector2.one * float.MaxValue, max = Vector2.one * float.MinValue };
            for (int k = 0; k < 4; k++)
            {
                Vector2 p = transform.TransformPoint(new Vector3(offset.x + (k % 2 - 0.5f) * m_Size.x, offset.y + (k / 2 - 0.5f) * m_Size.y, 0));
                b.min = new Vector2(Math.Min(b.min.x, p.x), Math.Min(b.min.y, p.y));
                b.max = new Vector2(Math.Max(b.max.x, p.x), Math.Max(b.max.y, p.y));
            }
            return b;
        }
    }

    public partial class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }

        /// <summary>
        /// Unity tests a true circle, but here the circle is widened to the square around it. So a
        /// ray or overlap in that square's corners counts as a hit.
        /// </summary>
        internal override Bounds2 WorldBounds()
        {
            Vector2 c = transform.TransformPoint(offset);
            var s = transform.lossyScale;
            float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return new Bounds2 { min = c - new Vector2(r, r), max = c + new Vector2(r, r) };
        }
    }

    /// <summary>Marks a body: trigger messages of its child colliders also reach this object.</summary>
    public partial class Rigidbody2D : Component { }

    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider is null ? null : collider.transform;
        public static implicit operator bool(RaycastHit2D hit) => !(hit.collider is null);
    }

    public static partial class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var d = direction.normalized;
            var hit = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in EngineLoop.s_Colliders)
            {
                var go = c.gameObject;
                if (c.m_Destroyed || !c.enabled || go.isPrefab || !go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) continue;
                if (c.WorldBounds().Ray(origin, d, out float t) && t <= distance && t < hit.distance)
                    hit = new RaycastHit2D { collider = c, distance = t, point = origin + d * t };
            }
            return hit.collider is null ? default : hit;
        }
    }
}
