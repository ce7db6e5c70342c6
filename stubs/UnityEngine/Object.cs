// Stand-in for UnityEngine.Object, GameObject, Component and Behaviour: the scene graph, Instantiate (deep copy) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        string objName = "";

        internal static int NextId() => ++lastId;
        public virtual string name { get => objName; set => objName = value; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => Copy(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Copy(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Copy(original, null, t => { t.position = position; t.rotation = rotation; });

        static T Copy<T>(T original, Transform parent, Action<Transform> place) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                // Assets are copied shallowly, so reference fields such as a texture's data array
                // are shared with the original, unlike Unity's independent copy.
                var copy = (Object)original.MemberwiseClone();
                copy.id = NextId();
                return (T)copy;
            }
            var srcGo = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var go = GameObject.CopyTree(srcGo, map, pairs);
            go.name = srcGo.name + "(Clone)";
            if (parent != null) go.transform.SetParentQuiet(parent, false);
            place?.Invoke(go.transform);
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map, true);
            Engine.RefreshTree(go);
            return (T)map[original];
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool component)
        {
            for (var t = dst.GetType(); t != typeof(object) && !(component && (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component))); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engine || !component || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
            || (t.IsArray ? Serializable(t.GetElementType()) : t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]) : t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            var type = v.GetType();
            switch (v)
            {
                case Object _: return v;
                case Events.UnityEventBase _: return map[v] = Activator.CreateInstance(type);
                case Array a:
                    var arr = (Array)a.Clone();
                    map[v] = arr;
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(arr.GetValue(i), map), i);
                    return arr;
                case IList list when type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(type);
                    map[v] = copy;
                    foreach (var e in list) copy.Add(CopyValue(e, map));
                    return copy;
                case IDictionary dict when type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>):
                    var d = (IDictionary)Activator.CreateInstance(type);
                    map[v] = d;
                    foreach (DictionaryEntry e in dict) d[e.Key] = CopyValue(e.Value, map);
                    return d;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType) return v;
            var clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
            map[v] = clone;
            // Every field of a nested serializable object is copied, private, non-serialized and
            // delegate fields included, whereas Unity's clone keeps only serialized fields.
            CopyFields(v, clone, map, false);
            return clone;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0f) Engine.AddTimer(t, null, () => Destroy(obj, 0f));
            else Engine.QueueDestroy(obj);
        }
        public static void DestroyObject(Object obj) => Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : target as GameObject;
            // The root of the hierarchy is marked; Unity only honours DontDestroyOnLoad on root
            // objects and just logs a warning for a child.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var g in Engine.objects)
                if (g.activeInHierarchy)
                {
                    if (g is T gt) return gt;
                    foreach (var c in g.components) if (c is T t && !c.destroyed) return t;
                }
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g is T gt ? new[] { gt } : g.components.OfType<T>().Where(c => !c.destroyed)).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isAsset, keepOnLoad;
        public bool IsPlaceholder;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset, bool placeholder = false)
        {
            this.name = name;
            isAsset = asset;
            IsPlaceholder = placeholder;
            transform = new RectTransform { go = this };
            components.Add(transform);
            if (!asset) Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = AddQuiet(type);
            if (c is MonoBehaviour mb) { Engine.behaviours.Add(mb); Engine.Refresh(mb); }
            return c;
        }
        internal Component AddQuiet(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            // On a placeholder object a missing concrete component is added and returned, whereas
            // Unity's GetComponent returns null.
            if (IsPlaceholder && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
                return (T)(object)AddComponent(typeof(T));
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        internal static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, false, src.IsPlaceholder) { active = src.active };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = c.GetType().Assembly == typeof(Object).Assembly ? c.Clone() : (Component)Activator.CreateInstance(c.GetType(), true);
                if (copy is Behaviour b) b.isEnabled = ((Behaviour)c).isEnabled;
                copy.go = go;
                pairs.Add((c, copy));
                go.components.Add(copy);
                map[c] = copy;
                if (copy is MonoBehaviour mb) Engine.behaviours.Add(mb);
            }
            foreach (var ch in src.transform.children.ToList())
                if (!ch.gameObject.destroyed) CopyTree(ch.gameObject, map, pairs).transform.SetParentQuiet(go.transform, false);
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();

        internal virtual Component Clone()
        {
            var c = (Component)MemberwiseClone();
            c.id = NextId();
            return c;
        }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb) Engine.Refresh(mb);
            }
        }
    }
}
