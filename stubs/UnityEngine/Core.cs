// Stand-in for the Unity engine core: objects, components, lifecycle, coroutines, Invoke, time and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the hierarchy as kept, so a component on a child keeps the whole
            // tree. Unity acts only on root objects and warns for others.
            if (go) go.transform.root.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            typeof(GameObject).IsAssignableFrom(typeof(T))
                ? Engine.objects.Where(g => g && g.activeInHierarchy).Cast<T>().ToArray()
                : Engine.Live<Component>().OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool template, keep;
        bool active = true;
        string objectTag = "Untagged";

        public Transform transform { get; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get => objectTag; set => objectTag = value; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && !template &&
            (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            this.components.Add(transform);
            Engine.objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        public bool CompareTag(string tag) => objectTag == tag;
        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Engine.ActiveStates(transform);
            active = value;
            Engine.ApplyActiveChanges(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Engine.InitSerialized(c);
            components.Add(c);
            Engine.components.Add(c);
            if (activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Subtree(transform).Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null && t.gameObject.activeInHierarchy) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null)
        {
            // A method missing on every component is skipped silently. Unity's SendMessage by
            // default logs an error when no receiver is found.
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                if (mb) Engine.Call(mb, methodName, value);
        }

        /// <summary>
        /// Matches the plain name only, while Unity's GameObject.Find also accepts a
        /// slash-separated path.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.activeInHierarchy && g.CompareTag(tag)).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awake, started, live;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (awake && gameObject.activeInHierarchy) Engine.SetLive(this, value);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;

        internal virtual void EngineUpdate() { }
        protected internal virtual void OnEngineEnable() { }
        protected internal virtual void OnEngineDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time });
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Neither Awake nor OnEnable runs on the new instance, unlike Unity's CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntil;
        internal int resumeFrame;
        internal bool done;
    }

    public static class Time
    {
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Every frame lasts exactly fixedDeltaTime, scaled by timeScale for deltaTime. In Unity,
        /// deltaTime measures the real frame instead. At 0.02 s, 50 frames make one engine second
        /// here.
        /// </summary>
        public static float deltaTime => fixedDeltaTime * timeScale;
        public static float unscaledDeltaTime => fixedDeltaTime;
        static double scaled, unscaled;
        public static float time => (float)scaled;
        public static float unscaledTime => (float)unscaled;
        public static int frameCount { get; private set; }

        internal static void Advance() { frameCount++; scaled += (double)fixedDeltaTime * timeScale; unscaled += fixedDeltaTime; }
        internal static void Reset() { scaled = unscaled = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }

    /// <summary>The frame loop and the world's registries.</summary>
    internal static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float at; }
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<T> Live<T>() =>
            components.ToArray().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).OfType<T>();

        static IEnumerable<MonoBehaviour> Running() =>
            Live<MonoBehaviour>().Where(b => b.enabled && b.started);

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        internal static void Message(string name, object arg = null)
        {
            foreach (var mb in Live<MonoBehaviour>().ToArray()) if (mb) Call(mb, name, arg);
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.awake) return;
            b.awake = true;
            if (b is MonoBehaviour mb) Call(mb, "Awake", null);
            if (b && b.enabled && b.gameObject.activeInHierarchy) SetLive(b, true);
        }

        internal static void SetLive(Behaviour b, bool value)
        {
            if (b.live == value) return;
            b.live = value;
            if (value) { b.OnEngineEnable(); if (b is MonoBehaviour mb) Call(mb, "OnEnable", null); }
            else { b.OnEngineDisable(); if (b is MonoBehaviour mb) Call(mb, "OnDisable", null); }
        }

        internal static IEnumerable<Transform> Subtree(Transform root)
        {
            yield return root;
            foreach (var child in root.children.ToArray())
                foreach (var t in Subtree(child)) yield return t;
        }

        internal static List<(GameObject, bool)> ActiveStates(Transform root) =>
            Subtree(root).Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();

        internal static void ApplyActiveChanges(List<(GameObject go, bool was)> before)
        {
            foreach (var (go, was) in before)
            {
                if (go.activeInHierarchy == was) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is Behaviour b)) continue;
                    if (was) { SetLive(b, false); StopCoroutinesOf(b); }
                    else if (!b.awake) Wake(b);
                    else if (b.enabled) SetLive(b, true);
                }
            }
        }

        static void StopCoroutinesOf(Behaviour b) { foreach (var c in coroutines.Where(c => c.owner == (object)b)) c.done = true; }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Starting on an inactive object returns null without a message; Unity also refuses
            // but logs an error.
            if (routine == null || !owner.gameObject.activeInHierarchy) return null;
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitFor)
            {
                case null: return Time.frameCount >= co.resumeFrame;
                case WaitForSeconds _: return Time.time >= co.waitUntil;
                case Coroutine inner: return inner.done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                default: return Time.frameCount >= co.resumeFrame;
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.done && co.owner)
            {
                var top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                return;
            }
            co.done = true;
        }

        internal static void Frame()
        {
            Time.Advance();
            foreach (var b in Live<MonoBehaviour>().Where(b => b.enabled && !b.started).ToArray())
            {
                if (!b || b.started) continue;
                b.started = true;
                if (Call(b, "Start", null) is IEnumerator routine) StartCoroutine(b, routine);
            }
            if (Time.timeScale > 0)
            {
                // FixedUpdate and the physics step run exactly once per frame here. Unity may run
                // them zero or several times in a frame to hold a fixed rate.
                foreach (var b in Running().ToArray()) if (b.isActiveAndEnabled) Call(b, "FixedUpdate", null);
                Physics.Simulate();
            }
            foreach (var b in Running().ToArray()) if (b.isActiveAndEnabled) Call(b, "Update", null);
            foreach (var inv in invokes.Where(i => Time.time >= i.at).ToArray())
            {
                invokes.Remove(inv);
                if (inv.owner) Call(inv.owner, inv.method, null);
            }
            foreach (var co in coroutines.ToArray()) if (!co.done && Ready(co)) Step(co);
            coroutines.RemoveAll(c => c.done || !c.owner);
            invokes.RemoveAll(i => !i.owner);
            foreach (var b in Live<Behaviour>().Where(b => b.enabled).ToArray()) if (b.isActiveAndEnabled) b.EngineUpdate();
            foreach (var b in Running().ToArray()) if (b.isActiveAndEnabled) Call(b, "LateUpdate", null);
            GUI.BeginFrame();
            // OnGUI runs once per frame here. Unity calls it several times per frame, once per GUI
            // event such as layout and repaint.
            foreach (var b in Running().ToArray()) if (b.isActiveAndEnabled) Call(b, "OnGUI", null);
            Input.EndFrame();
            foreach (var d in doomed.Where(d => Time.time >= d.at).ToArray()) { doomed.Remove(d); DestroyNow(d.obj); }
            SceneManagement.SceneManager.FinishLoad();
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            // A component other than a Transform with no delay is destroyed at once, OnDisable and
            // OnDestroy included. Unity defers every Destroy to the end of the current frame. Game
            // objects still wait for the end-of-frame pass here.
            if (t <= 0 && obj is Component c && !(c is Transform)) { DestroyNow(obj); return; }
            doomed.Add((obj, Time.time + Math.Max(t, 0)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var t in Subtree(go.transform).Reverse().ToArray())
                {
                    foreach (var comp in t.gameObject.components.ToArray()) DestroyComponent(comp);
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component comp && !(comp is Transform)) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b && b.awake)
            {
                SetLive(b, false);
                if (b is MonoBehaviour mb) Call(mb, "OnDestroy", null);
            }
            c.destroyed = true;
            components.Remove(c);
            invokes.RemoveAll(i => i.owner == (object)c);
        }

        internal static void Clear()
        {
            foreach (var root in objects.Where(g => g.transform.parent == null).ToArray())
                try { DestroyNow(root); } catch (Exception) { }
            foreach (var o in objects) o.destroyed = true;
            foreach (var c in components) c.destroyed = true;
            objects.Clear(); components.Clear(); invokes.Clear(); coroutines.Clear(); doomed.Clear();
        }

        // ---- Instantiate: clones a hierarchy and copies serialized fields, remapping inner references.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(source, map);
            copy.template = true;
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            var before = ActiveStates(copy.transform);
            copy.template = false;
            ApplyActiveChanges(before);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            // The copy's root gets "(Clone)" only if its name lacks it and the source is a root
            // object. Unity appends it to the instantiated object every time, so cloning a clone
            // adds a second suffix there but not here.
            var go = new GameObject(source.name.EndsWith("(Clone)") || source.transform.parent != null ? source.name : source.name + "(Clone)")
            { tag = source.tag, layer = source.layer, template = true };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            var t = go.transform;
            t.localPosition = source.transform.localPosition; t.localRotation = source.transform.localRotation; t.localScale = source.transform.localScale;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = go;
                go.components.Add(clone);
                components.Add(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(t, false);
                childCopy.template = false;
            }
            return go;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField)) ||
             (f.DeclaringType.Assembly == typeof(Engine).Assembly && f.Name.EndsWith("k__BackingField")));

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f) && t != typeof(Component))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        /// <summary>As Unity's serializer does for a scene's component: no serialized string, list, array or [Serializable] field is null.</summary>
        internal static void InitSerialized(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || f.GetValue(target) != null || t.Assembly == typeof(Engine).Assembly) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft.Assembly != typeof(object).Assembly && ft != target.GetType())
                    { var value = Activator.CreateInstance(ft, true); InitSerialized(value); f.SetValue(target, value); }
                }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var arr = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arr.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            var type = value.GetType();
            // Other reference types from the base library, such as Dictionary or HashSet, are
            // handed over as the same instance, so original and clone share it. Unity does not
            // serialize these, so its clone keeps its own field initializer value.
            if (type.IsValueType || !type.IsSerializable || type.Assembly == typeof(object).Assembly) return value;
            var instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
