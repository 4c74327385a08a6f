// Stand-in for Unity's player loop: host controls (scene load, frames, pointer, screen, reset) plus Time, Input, Screen, Application and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> s_Timed = new List<(Object, float)>();
        static readonly List<Object> s_Pending = new List<Object>();
        static readonly HashSet<(Collider2D, Collider2D)> s_Overlaps = new HashSet<(Collider2D, Collider2D)>();
        static readonly Queue<(int kind, Vector2 pos)> s_Pointer = new Queue<(int, Vector2)>();
        static Touch[] s_NextTouches;
        static MonoBehaviour[] s_Sorted;
        static bool s_Playing;
        static Button s_Pressed;

        public static event Action<float, float> TweenUpdate;
        public static event Action Resetting;

        public static void Reset()
        {
            foreach (var go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear(); s_Behaviours.Clear(); s_Colliders.Clear(); s_Coroutines.Clear();
            s_Timed.Clear(); s_Pending.Clear(); s_Overlaps.Clear(); s_Pointer.Clear();
            s_Sorted = null; s_NextTouches = null; s_Pressed = null; s_Playing = false;
            EventSystem.current = null;
            Time.Reset();
            Input.Reset();
            SetScreenSize(1080, 1920);
            PlayerPrefs.Save();
            Resetting?.Invoke();
        }

        public static void SetDataPath(string dir)
        {
            PlayerPrefs.Save();
            Application.s_DataPath = dir;
            PlayerPrefs.Unload();
        }

        public static void MarkPrefab(GameObject go) { go.m_Prefab = true; }

        public static void LoadScene()
        {
            s_Playing = true;
            foreach (var go in s_Objects.ToArray())
                foreach (var c in go.m_Components) Serial.FillDefaults(c, 0);
            LayoutCanvases();
            foreach (var mb in Sorted())
                if (!mb.m_Destroyed && !mb.gameObject.isPrefab && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);
            Input.NextFrame(s_Pointer, ref s_NextTouches);
            LayoutCanvases();
            DispatchClick();
            foreach (var mb in Sorted())
                if (mb.m_Live && !mb.m_Started && !mb.m_DestroyPending)
                {
                    mb.m_Started = true;
                    var start = Messages.Of(mb).Start;
                    if (start != null && start.ReturnType == typeof(IEnumerator)) mb.StartCoroutine((IEnumerator)Call(mb, start));
                    else Call(mb, start);
                }
            Broadcast(m => m.Update);
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && co.m_Frame != Time.frameCount && Ready(co)) Advance(co);
            s_Coroutines.RemoveAll(c => c.m_Done);
            TweenUpdate?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);
            Broadcast(m => m.LateUpdate);
            // Unity runs 2D physics and FixedUpdate before Update. Here no FixedUpdate message is
            // ever looked up or called, and triggers are checked once per Step, after LateUpdate.
            Triggers();
            EndOfFrame();
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            int n = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < n; i++) Step(deltaTime);
        }

        public static void PointerDown(Vector2 screenPos) => s_Pointer.Enqueue((1, screenPos));
        public static void PointerMove(Vector2 screenPos) => s_Pointer.Enqueue((0, screenPos));
        public static void PointerUp(Vector2 screenPos) => s_Pointer.Enqueue((2, screenPos));
        public static void SetTouches(params Touch[] touches) { s_NextTouches = (Touch[])touches.Clone(); }
        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }

        // ---- lifecycle ----

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb) { s_Behaviours.Add(mb); s_Sorted = null; }
            if (c is Collider2D col) s_Colliders.Add(col);
        }

        static MonoBehaviour[] Sorted() =>
            s_Sorted ??= s_Behaviours.Where(b => !b.m_Destroyed).OrderBy(b => Messages.Of(b).Order).ToArray();

        static bool InScene(GameObject go) => s_Playing && !go.m_Destroyed && !go.isPrefab;

        internal static void Wake(MonoBehaviour mb)
        {
            var go = mb.gameObject;
            if (!InScene(go) || !go.activeInHierarchy || mb.m_Destroyed) return;
            if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, Messages.Of(mb).Awake); }
            if (!mb.m_Live && mb.m_Enabled && go.activeInHierarchy && !mb.m_Destroyed)
            {
                mb.m_Live = true;
                Call(mb, Messages.Of(mb).OnEnable);
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.m_Live) return;
            mb.m_Live = false;
            Call(mb, Messages.Of(mb).OnDisable);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Enabled) Wake(mb); else Sleep(mb);
        }

        /// <summary>Brings the messages of a hierarchy in line with its activeInHierarchy (SetActive, re-parenting, Instantiate).</summary>
        internal static void Refresh(GameObject go)
        {
            if (!InScene(go)) return;
            if (go.activeInHierarchy) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) Wake(mb);
            }
            foreach (var ch in go.transform.m_Children.ToArray())
                if (ch.gameObject.activeInHierarchy) Activate(ch.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) { StopCoroutines(mb); Sleep(mb); }
            foreach (var ch in go.transform.m_Children.ToArray()) Deactivate(ch.gameObject);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in s_Coroutines) if (ReferenceEquals(co.m_Owner, mb)) co.m_Done = true;
        }

        static void Broadcast(Func<Messages, MethodInfo> pick)
        {
            foreach (var mb in Sorted())
                if (mb.m_Live && mb.m_Started && !mb.m_DestroyPending) Call(mb, pick(Messages.Of(mb)));
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(mb, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        sealed class Messages
        {
            static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
            /// <summary>
            /// Only these messages exist in this stub. OnTriggerStay2D, OnTriggerExit2D, the
            /// OnCollision…2D messages, FixedUpdate and OnApplicationQuit, which Unity sends, are
            /// never called.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnTriggerEnter2D;
            public int Order;

            public static Messages Of(MonoBehaviour mb)
            {
                var t = mb.GetType();
                if (s_Cache.TryGetValue(t, out var m)) return m;
                return s_Cache[t] = new Messages
                {
                    Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0),
                    Update = Find(t, "Update", 0), LateUpdate = Find(t, "LateUpdate", 0), OnDisable = Find(t, "OnDisable", 0),
                    OnDestroy = Find(t, "OnDestroy", 0), OnTriggerEnter2D = Find(t, "OnTriggerEnter2D", 1),
                    Order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0,
                };
            }

            static MethodInfo Find(Type t, string name, int argc)
            {
                for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition) return m;
                return null;
            }
        }

        // ---- coroutines ----

        static bool Ready(Coroutine co)
        {
            if (co.m_Owner.m_DestroyPending) { co.m_Done = true; return false; }
            switch (co.m_Wait)
            {
                case WaitForSeconds _: return Time.time >= co.m_Until;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.m_Done;
                default: return true;
            }
        }

        internal static void Advance(Coroutine co)
        {
            co.m_Frame = Time.frameCount;
            while (!co.m_Done)
            {
                var it = co.m_Stack.Peek();
                bool more;
                try { more = it.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                co.m_Wait = it.Current;
                if (co.m_Wait is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                if (co.m_Wait is WaitForSeconds w) co.m_Until = Time.time + w.m_Seconds;
                if (co.m_Wait is Coroutine c && c.m_Done) continue;
                return;
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (t > 0) { s_Timed.Add((obj, Time.time + t)); return; }
            MarkPending(obj);
            s_Pending.Add(obj);
        }

        static void MarkPending(Object obj)
        {
            obj.m_DestroyPending = true;
            if (obj is GameObject go)
            {
                foreach (var c in go.m_Components) c.m_DestroyPending = true;
                foreach (var ch in go.transform.m_Children) MarkPending(ch.gameObject);
            }
        }

        static void EndOfFrame()
        {
            for (int i = s_Timed.Count - 1; i >= 0; i--)
                if (s_Timed[i].at <= Time.time) { s_Pending.Add(s_Timed[i].obj); s_Timed.RemoveAt(i); }
            if (s_Pending.Count == 0) return;
            var list = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (var o in list) DestroyNow(o);
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            s_Sorted = null;
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                Dispose(go);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    Sleep(mb);
                    if (mb.m_Awoken) Call(mb, Messages.Of(mb).OnDestroy);
                }
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else if (!(obj is Component)) obj.m_Destroyed = true;
        }

        static void Dispose(GameObject go)
        {
            foreach (var c in go.m_Components)
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.m_Awoken && InScene(go)) Call(mb, Messages.Of(mb).OnDestroy);
                }
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            foreach (var ch in go.transform.m_Children.ToArray()) Dispose(ch.gameObject);
        }

        // ---- physics, UI ----

        static void Triggers()
        {
            // Unlike Unity, a trigger contact here needs no Rigidbody2D on either object and
            // ignores the layer collision matrix. Two colliders that are both non-triggers never
            // produce any message.
            var live = s_Colliders.Where(c => c.enabled && !c.m_DestroyPending && InScene(c.gameObject) && c.gameObject.activeInHierarchy)
                                  .Select(c => (c, b: c.WorldBounds())).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = 0; live[i].c.isTrigger && j < live.Length; j++)
                {
                    var (a, ab) = live[i];
                    var (b, bb) = live[j];
                    if (j == i || (b.isTrigger && j < i) || !ab.Overlaps(bb)) continue;
                    var key = a.m_Id < b.m_Id ? (a, b) : (b, a);
                    now.Add(key);
                    if (s_Overlaps.Contains(key)) continue;
                    SendTrigger(a, b);
                    SendTrigger(b, a);
                }
            s_Overlaps.Clear();
            s_Overlaps.UnionWith(now);
        }

        static void SendTrigger(Collider2D self, Collider2D other)
        {
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.GetComponentInParent<Rigidbody2D>();
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    if (mb.m_Awoken && !mb.m_DestroyPending && go.activeInHierarchy) Call(mb, Messages.Of(mb).OnTriggerEnter2D, other);
        }

        static void LayoutCanvases()
        {
            foreach (var go in s_Objects)
                if (go.transform.m_Parent is null && InScene(go) && go.GetComponent<Canvas>() is Canvas c) c.Layout();
        }

        /// <summary>The EventSystem's click: pointer down and up over the same interactable Button invokes its onClick.</summary>
        static void DispatchClick()
        {
            if (EventSystem.current == null || !(Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))) return;
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            var hits = new List<RaycastResult>();
            foreach (var r in Sorted().OfType<GraphicRaycaster>().Where(r => r.m_Live).Reverse()) r.Raycast(data, hits);
            // Only a Button's onClick is served. Unlike Unity's EventSystem, pointer down, up and
            // click handlers, drags and other Selectables get no events here.
            var button = hits.Count > 0 ? hits[0].gameObject.GetComponentInParent<Button>() : null;
            if (Input.GetMouseButtonDown(0)) s_Pressed = button;
            else
            {
                if (button != null && button == s_Pressed && button.interactable && button.isActiveAndEnabled) button.onClick.Invoke();
                s_Pressed = null;
            }
        }
    }

    public static partial class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unity reads the real clock here. In this stub it is only the sum of stepped frame times,
        /// so it stands still while code runs within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Unity caps deltaTime at Time.maximumDeltaTime, but here the host's dt is used
            // uncapped. So Run(1, 1f) gives one frame with deltaTime 1 times timeScale.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static partial class Input
    {
        static bool s_Down, s_Up, s_Held;
        static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is modelled. Buttons 1 and 2 always read false here, whereas Unity reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButton(int button) => button == 0 && s_Held;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index) => s_Touches[index];

        internal static void Reset() { s_Down = s_Up = s_Held = false; s_Touches = new Touch[0]; mousePosition = Vector3.zero; }

        /// <summary>Applies queued pointer events up to one press or release per frame, and touches set since the last frame.</summary>
        internal static void NextFrame(Queue<(int kind, Vector2 pos)> events, ref Touch[] nextTouches)
        {
            s_Down = s_Up = false;
            while (events.Count > 0)
            {
                var (kind, pos) = events.Dequeue();
                mousePosition = pos;
                if (kind == 1) { s_Down = s_Held = true; break; }
                if (kind == 2) { s_Up = true; s_Held = false; break; }
            }
            if (nextTouches != null) { s_Touches = nextTouches; nextTouches = null; }
        }
    }

    public static partial class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public static partial class Application
    {
        internal static string s_DataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-persistent");

        /// <summary>
        /// Unity returns a per-application folder. Here it is a folder under the system temp path,
        /// or the one set by EngineLoop.SetDataPath, and it is created on every read.
        /// </summary>
        public static string persistentDataPath { get { System.IO.Directory.CreateDirectory(s_DataPath); return s_DataPath; } }
        /// <summary>
        /// Unity reports the device's language; this stub always answers English.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
    }

    public static partial class Debug
    {
        /// <summary>
        /// Everything goes to standard output with a text prefix; Unity's separate log types and
        /// stack traces are not kept.
        /// </summary>
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Out.WriteLine("Exception: " + exception);
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }
}
