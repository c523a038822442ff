// Stand-in for the Unity engine: objects, game objects, components, transforms, behaviours, coroutines and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = Interlocked.Increment(ref lastId);
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => id;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, null, null);

        public static void Destroy(Object obj, float t = 0f) => PlayerLoop.ScheduleDestroy(obj, t);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var t in SceneComponents<T>()) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => new List<T>(SceneComponents<T>()).ToArray();

        // The live components of type T on active scene objects, in creation order.
        static IEnumerable<T> SceneComponents<T>() where T : Object
        {
            foreach (var go in PlayerLoop.Objects)
            {
                if (go.destroyed || !go.activeInHierarchy || go.IsPrefab) continue;
                foreach (var c in go.components) if (c is T t && !c.destroyed) yield return t;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        bool active = true;
        Transform transformComponent;

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (var type in components)
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.Attach(this);
            PlayerLoop.Objects.Add(this);
        }

        public Transform transform => transformComponent;
        public bool activeSelf => active;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (var t = transformComponent; t is not null; t = t.parentTransform) if (!t.gameObject.active) return false;
                return true;
            }
        }
        internal bool IsPrefab
        {
            get
            {
                for (var t = transformComponent; t is not null; t = t.parentTransform) if (t.gameObject.prefab) return true;
                return false;
            }
        }
        internal void SetActiveSilently(bool value) => active = value;

        // Host only: this object and its children never run and are never found; their clones are normal scene objects.
        public void MarkAsPrefab() => prefab = true;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            PlayerLoop.HierarchyChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transformComponent is RectTransform)) ReplaceTransform(new RectTransform());
                return transformComponent;
            }
            var c = Cloner.Create(type);
            c.Attach(this);
            if (c is MonoBehaviour mb) PlayerLoop.AwakeIfActive(mb);
            return c;
        }

        void ReplaceTransform(Transform replacement)
        {
            var old = transformComponent;
            replacement.localPosition = old.localPosition;
            replacement.localRotation = old.localRotation;
            replacement.localScale = old.localScale;
            replacement.parentTransform = old.parentTransform;
            if (old.parentTransform is not null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = replacement;
            foreach (var child in old.children) { child.parentTransform = replacement; replacement.children.Add(child); }
            replacement.gameObject = this;
            components[0] = replacement;
            transformComponent = replacement;
            old.destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner?.transform;
        public override string name { get => owner is null ? base.name : owner.name; set { if (owner is null) base.name = value; else owner.name = value; } }
        public T GetComponent<T>() => owner is null ? default : owner.GetComponent<T>();

        internal void Attach(GameObject go)
        {
            owner = go;
            go.components.Add(this);
            if (this is Camera cam) PlayerLoop.Cameras.Add(cam);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        /// <summary>
        /// Setting enabled here only changes the flag. In Unity, changing enabled on a
        /// MonoBehaviour also sends it OnEnable or OnDisable, and this stub never sends either
        /// message.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started;
        internal Action updateCall, fixedUpdateCall, lateUpdateCall;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            for (var t = GetType(); t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
                    var ps = m.GetParameters();
                    if (ps.Length > 1) continue;
                    var routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, ps.Length == 1 ? new[] { value } : null, null);
                    return PlayerLoop.StartCoroutine(this, routine, methodName);
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in PlayerLoop.Coroutines) if (ReferenceEquals(c.owner, this) && c.methodName == methodName) c.done = true;
        }
        public void StopCoroutine(Coroutine routine) { if (routine is not null) routine.done = true; }
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { }
    }

    public class Transform : Component
    {
        [SerializeField] Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public Vector3 position
        {
            get => parentTransform is null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTransform is null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation;
            set => m_LocalRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 lossyScale => parentTransform is null ? m_LocalScale : Mul(parentTransform.lossyScale, m_LocalScale);

        // World = parent's TRS applied to local, up the hierarchy.
        public Vector3 TransformPoint(Vector3 p)
        {
            var q = m_LocalPosition + m_LocalRotation * Mul(m_LocalScale, p);
            return parentTransform is null ? q : parentTransform.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTransform is not null) p = parentTransform.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentTransform)) return;
            var wp = position; var wr = rotation; var ws = lossyScale;
            bool was = gameObject is not null && gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                m_LocalScale = parent is null ? ws : Div(ws, parent.lossyScale);
            }
            if (gameObject is not null) PlayerLoop.HierarchyChanged(gameObject, was);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        /// <summary>
        /// This stub maps anchoredPosition directly to the x and y of localPosition and has no
        /// anchors or pivot. In Unity, anchoredPosition is the pivot's position relative to the
        /// anchor reference point, so there it can differ from localPosition.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal int waitFrame;
        internal float waitUntil;
        internal Coroutine waitFor;
        internal Coroutine() { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The tooltip argument is dropped here, whereas Unity's TooltipAttribute keeps it in a
    /// readonly tooltip field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    /// <summary>
    /// The bounds are dropped here, whereas Unity's RangeAttribute keeps them in readonly min and
    /// max fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    // Instantiate's copying: hierarchy, components, clonable fields with references inside the copy remapped.
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Component Create(Type type)
        {
            return (Component)Activator.CreateInstance(type, true);
        }

        internal static Object Clone(Object original, Transform parent, bool useParent, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CreateCopy(srcRoot, map);
            foreach (var pair in map)
                // Built-in components keep their data in [SerializeField] fields, so they are copied alike.
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            root.name = srcRoot.name + "(Clone)";
            var rt = root.transform;
            if (useParent)
            {
                rt.parentTransform = parent;
                parent?.children.Add(rt);
            }
            else if (!position.HasValue)
            {
                rt.position = srcRoot.transform.position;
                rt.rotation = srcRoot.transform.rotation;
            }
            if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation.Value; }
            PlayerLoop.AwakeTree(root);
            return map[original];
        }

        static GameObject CreateCopy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            go.SetActiveSilently(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            for (int i = 1; i < src.components.Count; i++)
            {
                var c = Create(src.components[i].GetType());
                c.Attach(go);
                map[src.components[i]] = c;
            }
            foreach (var child in src.transform.children)
            {
                var copy = CreateCopy(child.gameObject, map).transform;
                copy.parentTransform = go.transform;
                go.transform.children.Add(copy);
            }
            return go;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t is not null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Clonable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool Plain(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        /// <summary>
        /// A field of a custom [Serializable] class type, or an array or list of such classes,
        /// fails this test and is not copied, so the clone keeps what its constructor and
        /// initializers set. Unity's Instantiate copies such fields deeply.
        /// </summary>
        static bool Clonable(Type t) => Plain(t) || (t.IsArray && t.GetArrayRank() == 1 && Plain(t.GetElementType())) || (IsList(t) && Plain(t.GetGenericArguments()[0]));

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value is null) return null;
            if (value is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
            if (value is Array array)
            {
                var result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) result.SetValue(CopyValue(array.GetValue(i), null, map), i);
                return result;
            }
            if (value is IList list && IsList(type))
            {
                var result = (IList)Activator.CreateInstance(type);
                foreach (var item in list) result.Add(CopyValue(item, null, map));
                return result;
            }
            return value;
        }
    }
}
