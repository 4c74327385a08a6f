// Stand-in for UnityEngine core objects: Object/GameObject/Component/Behaviour/MonoBehaviour, coroutines, Instantiate, Destroy (no native engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_NextId;
        internal readonly int m_Id = ++s_NextId;
        internal string m_Name = "";
        internal bool m_Destroyed, m_DestroyPending;

        public virtual string name { get => m_Name; set => m_Name = value; }
        public int GetInstanceID() => m_Id;

        static bool IsNull(Object o) => o is null || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && m_Destroyed);
        public override int GetHashCode() => m_Id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            return Cloner.Clone(original, null, !(src is null), src?.transform.position ?? default, src?.transform.rotation ?? default);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            return instantiateInWorldSpace ? Cloner.Clone(original, parent, true, src.transform.position, src.transform.rotation)
                                           : Cloner.Clone(original, parent, false, default, default);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Cloner.Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineLoop.ScheduleDestroy(obj, t);
        /// <summary>
        /// This stub does nothing, whereas Unity keeps the object's root alive when another scene
        /// is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineLoop.s_Objects.Where(g => !g.m_Destroyed && !g.isPrefab && g.activeInHierarchy)
                .SelectMany(g => g.m_Components.Prepend<Object>(g)).OfType<T>().ToArray();

        internal object CloneAsset() => MemberwiseClone();
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true, m_Prefab;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (var t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            m_Name = name;
            EngineLoop.Attach(this, rect ? new RectTransform() : new Transform());
            EngineLoop.s_Objects.Add(this);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.m_Parent is null || transform.m_Parent.gameObject.activeInHierarchy);
        internal bool isPrefab => m_Prefab || (!(transform.m_Parent is null) && transform.m_Parent.gameObject.isPrefab);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineLoop.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) is null) AddComponent(req);
            if (type == typeof(RectTransform)) return SwapToRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            EngineLoop.Attach(this, c);
            Serial.FillDefaults(c, 0);
            if (c is MonoBehaviour mb && activeInHierarchy) EngineLoop.Wake(mb);
            return c;
        }

        RectTransform SwapToRectTransform()
        {
            if (transform is RectTransform r) return r;
            Transform old = transform;
            var rt = new RectTransform { m_GameObject = this, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale, m_Parent = old.m_Parent };
            rt.m_Children.AddRange(old.m_Children);
            foreach (var ch in rt.m_Children) ch.m_Parent = rt;
            if (!(old.m_Parent is null)) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[0] = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool inactive, List<T> list)
        {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.m_Components.OfType<T>());
            foreach (var ch in go.transform.m_Children.ToArray()) Collect(ch.gameObject, inactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; !(t is null); t = t.m_Parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c) return c;
            return default;
        }
    }

    public partial class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public partial class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) EngineLoop.EnabledChanged(mb);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Live, m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = this, m_Root = routine };
            co.m_Stack.Push(routine);
            EngineLoop.s_Coroutines.Add(co);
            EngineLoop.Advance(co);
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_Done = true; }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in EngineLoop.s_Coroutines) if (co.m_Owner == this && co.m_Root == routine) co.m_Done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var co in EngineLoop.s_Coroutines) if (ReferenceEquals(co.m_Owner, this)) co.m_Done = true;
        }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            Serial.FillDefaults(o, 0);
            return o;
        }
    }

    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_Until;
        internal int m_Frame;
        internal bool m_Done;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Here the base class always reports done, whereas in Unity isDone follows the actual
        /// operation.
        /// </summary>
        public virtual bool isDone => true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        /// <summary>
        /// No constructor sets m_Type2, so only one or two required types can be given here, unlike
        /// Unity, which also has a constructor that takes three types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    /// <summary>What Unity's serializer stores: public or [SerializeField] fields of serializable types.</summary>
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true))
                        list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        internal static Type ListElement(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            var elem = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : ListElement(t);
            if (elem != null) return allowCollection && IsSerializable(elem, false);
            return IsSerializableClass(t);
        }

        internal static bool IsSerializableClass(Type t) =>
            !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");

        /// <summary>As the scene serializer leaves a component (on AddComponent and at LoadScene): no null string, array, List, UnityEvent or nested serializable object.</summary>
        internal static void FillDefaults(object o, int depth)
        {
            foreach (var f in Fields(o.GetType()))
            {
                var t = f.FieldType;
                var v = f.GetValue(o);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (ListElement(t) != null || (typeof(Events.UnityEventBase).IsAssignableFrom(t)) ||
                             (!typeof(Object).IsAssignableFrom(t) && !t.IsValueType && IsSerializableClass(t) && depth < 7))
                        v = New(t);
                    else continue;
                    f.SetValue(o, v);
                }
                var elem = t.IsArray ? t.GetElementType() : ListElement(t);
                if (v is IList list && elem != null && !elem.IsValueType && !typeof(Object).IsAssignableFrom(elem) && IsSerializableClass(elem) && depth < 7)
                    for (int i = 0; i < list.Count; i++) FillDefaults(list[i] ??= New(elem), depth + 1);
                else if (!t.IsValueType && !(v is Object) && !(v is string) && !(v is IList) && IsSerializableClass(t) && depth < 7)
                    FillDefaults(v, depth + 1);
            }
        }

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
    }

    /// <summary>Instantiate: clones a hierarchy, copies serialized fields and remaps references that point inside it.</summary>
    internal static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, bool placeWorld, Vector3 pos, Quaternion rot) where T : Object
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            // An object that is neither a GameObject nor a Component is copied with
            // MemberwiseClone. The copy keeps the original's name and its instance ID, since the
            // readonly m_Id field is copied too. Unity instead gives the clone a new instance ID
            // and appends "(Clone)" to its name.
            if (srcGo is null) return (T)original.CloneAsset();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = Structure(srcGo, null, map);
            foreach (var kv in map)
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
            root.m_Name = srcGo.m_Name + "(Clone)";
            var tr = root.transform;
            if (!(parent is null))
            {
                tr.m_Parent = parent;
                parent.m_Children.Add(tr);
            }
            if (placeWorld) { tr.position = pos; tr.rotation = rot; }
            EngineLoop.Refresh(root);
            return (T)map[original];
        }

        static GameObject Structure(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, src.transform is RectTransform) { m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                EngineLoop.Attach(go, nc);
                map[c] = nc;
            }
            if (!(parent is null)) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
            foreach (var ch in src.transform.m_Children) Structure(ch.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Serial.Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Events.UnityEventBase e: return e.CloneRemapped(map);
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return na;
                case IList l when Serial.ListElement(v.GetType()) != null:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(Copy(x, map, depth));
                    return nl;
            }
            if (v.GetType().IsValueType || depth > 10) return v;
            var n = Serial.New(v.GetType());
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
