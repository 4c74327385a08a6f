// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: graphics as state, UnityEvent listeners, a rect-based GraphicRaycaster (no rendering, no layout).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>Persistent listeners (wired like the Inspector does, see UnityEventTools) are copied by Instantiate with their targets remapped; runtime ones (AddListener) are not.</summary>
    [Serializable]
    public abstract partial class UnityEventBase
    {
        internal List<Delegate> m_Persistent = new List<Delegate>();
        internal List<Delegate> m_Runtime = new List<Delegate>();

        public void RemoveAllListeners() => m_Runtime.Clear();

        internal UnityEventBase CloneRemapped(Dictionary<Object, Object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            e.m_Persistent = m_Persistent.Select(d => d.Target is Object t && map.TryGetValue(t, out var nt)
                ? Delegate.CreateDelegate(d.GetType(), nt, d.Method) : d).ToList();
            return e;
        }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Runtime.Add(call);
        public void RemoveListener(UnityAction call) => m_Runtime.Remove(call);
        public void Invoke()
        {
            foreach (UnityAction a in m_Persistent.Concat(m_Runtime).ToArray()) a();
        }
    }
}

namespace UnityEditor.Events
{
    /// <summary>What the Inspector does when a scene wires a UnityEvent: adds a persistent listener.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call) =>
            unityEvent.m_Persistent.Add(call);
    }
}

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        /// <summary>
        /// Here the last enabled EventSystem becomes current, and disabling it leaves none even if
        /// another is enabled; Unity keeps the first enabled one current and falls back to the
        /// next.
        /// </summary>
        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }
    }

    public partial class BaseEventData
    {
        /// <summary>
        /// This stub drops the event system argument; Unity's BaseEventData keeps it and reads the
        /// current input module and selection through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public partial struct RaycastResult
    {
        public GameObject gameObject;
        public int index;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public partial class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }

    public partial class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public partial class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public partial class Button : Selectable
    {
        [Serializable] public partial class ButtonClickedEvent : Events.UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public partial class ScrollRect : MonoBehaviour { }

    [RequireComponent(typeof(Canvas))]
    public partial class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        [SerializeField] ScaleMode m_UiScaleMode;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set => m_UiScaleMode = value; }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }

        internal float ScaleFactor()
        {
            // ConstantPhysicalSize gives 1 here, as ConstantPixelSize does; Unity scales the first
            // by the screen's DPI and the second by the scaler's scaleFactor setting.
            if (m_UiScaleMode != ScaleMode.ScaleWithScreenSize) return 1f;
            double w = Math.Log(Screen.width / m_ReferenceResolution.x, 2), h = Math.Log(Screen.height / m_ReferenceResolution.y, 2);
            return (float)Math.Pow(2, w + (h - w) * m_MatchWidthOrHeight);
        }
    }

    /// <summary>Hits the active, enabled raycast-target Graphics under this canvas whose screen rect (centre = world position in
    /// pixels, size = sizeDelta * lossyScale) contains the pointer; the last drawn comes first.</summary>
    [RequireComponent(typeof(Canvas))]
    public partial class GraphicRaycaster : MonoBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var p = eventData.position;
            foreach (var g in GetComponentsInChildren<Graphic>().Reverse())
            {
                if (!g.raycastTarget || !g.enabled) continue;
                var rt = g.rectTransform;
                Vector2 c = rt.position;
                var s = rt.lossyScale;
                float hw = Math.Abs(rt.sizeDelta.x * s.x) / 2, hh = Math.Abs(rt.sizeDelta.y * s.y) / 2;
                if (Math.Abs(p.x - c.x) <= hw && Math.Abs(p.y - c.y) <= hh)
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, index = resultAppendList.Count });
            }
        }
    }
}
