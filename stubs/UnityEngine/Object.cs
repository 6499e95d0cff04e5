// A headless stand-in for the Unity engine: Object (with Unity's rule that a destroyed object equals
// null), GameObject, Component, Behaviour, MonoBehaviour, Transform, and Instantiate / Destroy with
// the copying of the fields Unity serialises.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Same(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) => Same(a, b);
        public static bool operator !=(Object a, Object b) => !Same(a, b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => (other is null || other is Object) && Same(this, other as Object);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

        // At the end of the frame, or after t seconds of scaled time.
        public static void Destroy(Object obj, float t = 0) => Runtime.DestroyLater(obj, t);

        public static void DestroyImmediate(Object obj) => Runtime.DestroyNow(obj);

        /// <summary>
        /// Only components in the runtime's list are searched, so asking for GameObject gives an
        /// empty array here, while Unity returns the active game objects; as in Unity, objects
        /// under an inactive parent are left out.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (Component c in Runtime.components)
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy) found.Add(t);
            return found.ToArray();
        }

        static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            // Only a game object or a component can be cloned here: any other Object, such as a
            // Material, fails the cast, though Unity's Instantiate copies those too.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneObject(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, pair.Value, c.GetType(), map, 0);
            copy.name = source.name + "(Clone)";
            Transform from = source.transform, to = copy.transform;
            to.localPosition = position ?? from.position;
            to.localRotation = rotation ?? from.rotation;
            to.localScale = from.lossyScale;
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, active = source.active };
            map[source] = copy;
            foreach (Component c in source.components)
                map[c] = c.GetType() == typeof(Transform) ? copy.transform : copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children)
                CloneObject(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        // The fields Unity serialises: public or [SerializeField], not static, const, readonly or
        // [NonSerialized], of a type Unity can hold (not interfaces, dictionaries or delegates).
        static readonly Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> Fields(Type type)
        {
            if (serialized.TryGetValue(type, out var fields)) return fields;
            fields = new List<FieldInfo>();
            for (Type t = type; t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                        fields.Add(f);
            return serialized[type] = fields;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            return Element(IsList(t) ? t.GetGenericArguments()[0] : t);
        }

        static bool Element(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && t != typeof(object)
                && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(type))
                f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
        }

        // Arrays and lists are copied element by element (a null one becomes empty), references into
        // the cloned hierarchy go to their clones, and [Serializable] objects are copied as their
        // declared type (a null one becomes a new one), down to Unity's depth limit of 10.
        static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (type.IsArray)
            {
                var source = (Array)value;
                Type e = type.GetElementType();
                Array array = Array.CreateInstance(e, source?.Length ?? 0);
                for (int i = 0; i < array.Length; i++) array.SetValue(Copy(source.GetValue(i), e, map, depth), i);
                return array;
            }
            if (IsList(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                Type e = type.GetGenericArguments()[0];
                if (value != null)
                    foreach (object o in (IList)value) list.Add(Copy(o, e, map, depth));
                return list;
            }
            if (value is Object u) return map != null && map.TryGetValue(u, out Object clone) ? clone : u;
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return value;
            if (depth >= 10) return null;
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value ?? copy, copy, type, map, depth + 1);
            return copy;
        }

        // Unity's serializer never leaves a serialised array, list or [Serializable] object null.
        internal static void FillNulls(Component c)
        {
            foreach (FieldInfo f in Fields(c.GetType()))
                if (f.GetValue(c) == null && !typeof(Object).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(string))
                    f.SetValue(c, Copy(null, f.FieldType, null, 0));
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset;

        public int layer;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (!value) Runtime.StopInactive();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            // Any Transform added here, a plain one as well as a RectTransform, replaces the one
            // already there, while Unity refuses to add a second plain Transform.
            if (c is Transform t)
            {
                // A RectTransform takes the place of the Transform.
                if (!(transform is null))
                {
                    t.Take(transform);
                    components.Remove(transform);
                    transform.destroyed = Runtime.dirty = true;
                }
                transform = t;
                components.Insert(0, t);
            }
            else components.Add(c);
            FillNulls(c);
            if (!asset) Runtime.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        // The object itself is always searched; below it only children that are active themselves
        // (with their own children), unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, true);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive, bool first)
        {
            foreach (Component c in components)
                if (c is T t)
                {
                    found.Add(t);
                    if (first) return;
                }
            foreach (Transform child in transform.children)
            {
                if (includeInactive || child.gameObject.active) child.gameObject.Collect(found, includeInactive, first);
                if (first && found.Count > 0) return;
            }
        }

        // Calls the method on every MonoBehaviour of the object.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b) received |= Runtime.Call(b, methodName, value, out _);
            // Unity only logs this missing-receiver error and carries on; this stub throws, so the
            // caller gets an exception.
            if (!received && options == SendMessageOptions.RequireReceiver)
                throw new MissingMethodException("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, null, options);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            // Unity logs this message as an error rather than throwing.
            if (!Runtime.Call(this, methodName, value, out object routine))
                throw new MissingMethodException("Coroutine '" + methodName + "' couldn't be started!");
            return Runtime.StartCoroutine(this, (IEnumerator)routine, methodName);
        }

        public void StopCoroutine(string methodName) => Runtime.StopCoroutines(this, methodName);

        public void StopAllCoroutines() => Runtime.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) => Runtime.Invoke(this, methodName, time);

        public void CancelInvoke(string methodName) => Runtime.CancelInvoke(this, methodName);
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 position = this.position, scale = lossyScale;
            Quaternion rotation = this.rotation;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            // A child put under an asset becomes part of it.
            if (parent is { gameObject.asset: true } && !gameObject.asset) Runtime.MakePrefab(gameObject);
            if (!worldPositionStays) return;
            this.position = position;
            this.rotation = rotation;
            localScale = parent is null ? scale : Vector3.Divide(scale, parent.lossyScale);
        }

        internal void Take(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            parentTransform = old.parentTransform;
            if (!(parentTransform is null)) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            children = old.children;
            foreach (Transform child in children) child.parentTransform = this;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// A root object gives 0 here, while Unity gives its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parentTransform is null ? 0 : parentTransform.children.IndexOf(this);

        // A direct child by name.
        public Transform Find(string n) => children.Find(c => c.name == n);

        /// <summary>
        /// Goes over a copy of the children, so giving a child a new parent inside the loop skips
        /// none here, while Unity's enumerator reads the live children by index and can skip some.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform is null ? v : parentTransform.TransformPoint(v);
        }

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentTransform is null ? p : parentTransform.InverseTransformPoint(p);
            return Vector3.Divide(Quaternion.Inverse(localRotation) * (v - localPosition), localScale);
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 up => rotation * Vector3.up;

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
