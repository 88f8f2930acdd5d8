// Stand-in for Unity: Object (Unity-null, deferred Destroy, Instantiate), GameObject, Component, Behaviour and
// MonoBehaviour, with the lifecycle (Awake, OnEnable, Start, OnDisable, OnDestroy) and messages found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model: objects that read as null once destroyed, game objects
    /// holding ordered component lists in a transform hierarchy, and an internal registry that runs
    /// Awake, OnEnable, Start, the per-frame messages, OnDisable and OnDestroy by reflection.
    /// Destroy only queues an object; FlushDestroys later disables, destroys and unlinks it, a game
    /// object together with its children. Instantiate clones a whole hierarchy and copies the
    /// serialisable fields. References that point inside the copied tree are remapped onto the
    /// copies. The clone's lifecycle is then refreshed.
    /// </summary>
    public class Object
    {
        private string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_DestroyPending;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        /// <summary>A destroyed object equals null; otherwise objects compare by reference.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        // Equals stays by reference, so List<T>.Remove/IndexOf/Contains find destroyed objects too.
        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys the object at the end of the frame (a GameObject with its children).</summary>
        public static void Destroy(Object obj) { EngineCore.Destroy(obj); }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineCore.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)EngineCore.Instantiate(original, parent, true, worldPositionStays, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)EngineCore.Instantiate(original, null, false, false, position, rotation, true);
        }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Live;   // OnEnable delivered and not yet OnDisable
        internal bool m_Dying;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return ReferenceEquals(m_GameObject, null) ? null : m_GameObject.m_Transform; } }

        public override string name
        {
            get { return ReferenceEquals(m_GameObject, null) ? base.name : m_GameObject.name; }
            set { if (ReferenceEquals(m_GameObject, null)) base.name = value; else m_GameObject.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        internal virtual bool EnabledFlag { get { return true; } }
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        /// <summary>Setting it fires OnEnable/OnDisable on a real change while the object is active in the hierarchy.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineCore.Refresh(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Live; } }

        internal override bool EnabledFlag { get { return m_Enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        internal override void EngineAwake() { EngineCore.Send(this, "Awake", null); }
        internal override void EngineEnable() { EngineCore.Send(this, "OnEnable", null); }
        internal override void EngineDisable() { EngineCore.Send(this, "OnDisable", null); }
        internal override void EngineDestroy() { EngineCore.Send(this, "OnDestroy", null); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Dying;
        private int m_Layer;

        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when a tag that is not defined
        /// is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name) : this(name, new Type[0]) { }

        /// <summary>With typeof(RectTransform) among the types the object gets a RectTransform in place of its Transform.</summary>
        public GameObject(string name, params Type[] components)
            : this(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform), name)
        {
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        internal GameObject(Type transformType, string name)
        {
            this.name = name;
            EngineCore.gameObjects.Add(this);
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get { return m_Layer; } set { m_Layer = value; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Dying || m_Destroyed) return false;
                Transform parent = m_Transform.m_Parent;
                return ReferenceEquals(parent, null) || parent.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineCore.RefreshTree(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in require.types)
                {
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            EngineCore.Attach(this, component);
            EngineCore.Refresh(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T found) return found;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        /// <summary>In the order the components were added.</summary>
        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T found) result.Add(found);
            }
            return result.ToArray();
        }

        /// <summary>Self first, then the children depth first; inactive objects only with includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in m_Transform.m_Children)
            {
                T found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Self included; inactive objects only with includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            collectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void collectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components)
            {
                if (c is T found) result.Add(found);
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.collectInChildren(result, includeInactive);
            }
        }

        /// <summary>Calls the method on every MonoBehaviour of the object; an error line when none has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (EngineCore.SendToAll(this, methodName, value) == 0)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>For the physics part: the message on every MonoBehaviour of the object, disabled ones included.</summary>
        internal void SendMessageAll(string methodName, object argument)
        {
            EngineCore.SendToAll(this, methodName, argument);
        }
    }

    /// <summary>The engine's own registry, lifecycle, messages, Instantiate and Destroy.</summary>
    internal static class EngineCore
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();   // no Transforms; creation order
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        private sealed class Message
        {
            public MethodInfo method;
            public int argumentCount;
        }

        private static readonly Dictionary<(Type, string), Message> messages = new Dictionary<(Type, string), Message>();

        internal static void Attach(GameObject go, Component component)
        {
            component.m_GameObject = go;
            go.m_Components.Add(component);
            components.Add(component);
        }

        // ---- lifecycle ----

        /// <summary>Brings one component in line with its object's state: Awake once when first active, then OnEnable/OnDisable on change.</summary>
        internal static void Refresh(Component c)
        {
            if (ReferenceEquals(c.m_GameObject, null) || c.m_Destroyed) return;
            bool active = !c.m_Dying && c.m_GameObject.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                c.EngineAwake();
                active = !c.m_Dying && !c.m_Destroyed && c.m_GameObject.activeInHierarchy;
            }
            bool want = active && c.EnabledFlag;
            if (want && !c.m_Live)
            {
                c.m_Live = true;
                c.EngineEnable();
            }
            else if (!want && c.m_Live)
            {
                c.m_Live = false;
                c.EngineDisable();
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (ReferenceEquals(c.m_GameObject, go)) Refresh(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf && ReferenceEquals(child.m_Parent, go.m_Transform)) RefreshTree(child.m_GameObject);
            }
        }

        // ---- messages ----

        private static Message find(Type type, string name)
        {
            Message message;
            if (messages.TryGetValue((type, name), out message)) return message;
            message = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int count = m.GetParameters().Length;
                    if (count > 1) continue;
                    message = new Message { method = m, argumentCount = count };
                    break;
                }
                if (message != null) break;
            }
            messages[(type, name)] = message;
            return message;
        }

        // The per-frame messages, looked up once per type.
        internal const int FixedUpdate = 0, Update = 1, LateUpdate = 2;
        private static readonly string[] frameMessageNames = { "FixedUpdate", "Update", "LateUpdate" };
        private static readonly Dictionary<Type, Message[]> frameMessages = new Dictionary<Type, Message[]>();

        private static Message[] frameMessagesOf(Type type)
        {
            Message[] table;
            if (frameMessages.TryGetValue(type, out table)) return table;
            table = new Message[frameMessageNames.Length];
            for (int i = 0; i < table.Length; i++) table[i] = find(type, frameMessageNames[i]);
            frameMessages[type] = table;
            return table;
        }

        private static void invoke(MonoBehaviour target, Message message, object argument)
        {
            try
            {
                message.method.Invoke(target, message.argumentCount == 0 ? null : new object[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>Calls the message if the script has it; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static bool Send(MonoBehaviour target, string name, object argument)
        {
            Message message = find(target.GetType(), name);
            if (message == null) return false;
            invoke(target, message, argument);
            return true;
        }

        internal static int SendToAll(GameObject go, string name, object argument)
        {
            int count = 0;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed && Send(mb, name, argument)) count++;
            }
            return count;
        }

        /// <summary>One message on every live, started MonoBehaviour, in creation order.</summary>
        internal static void Broadcast(int frameMessage)
        {
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                Message message = frameMessagesOf(mb.GetType())[frameMessage];
                if (message != null && mb.m_Live && mb.m_Started && !mb.m_Destroyed) invoke(mb, message, null);
            }
        }

        /// <summary>Start for every live script that has not started; repeated while Starts create new ones.</summary>
        internal static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Live && !mb.m_Started && !mb.m_Destroyed)
                    {
                        mb.m_Started = true;
                        any = true;
                        Send(mb, "Start", null);
                    }
                }
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (Object.IsNull(obj) || obj.m_DestroyPending) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            obj.m_DestroyPending = true;
            pendingDestroy.Add(obj);
        }

        /// <summary>End of frame: OnDisable and OnDestroy, then the objects compare equal to null.</summary>
        internal static void FlushDestroys()
        {
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                destroyNow(pendingDestroy[i]);
            }
            pendingDestroy.Clear();
            components.RemoveAll(c => c.m_Destroyed);
            gameObjects.RemoveAll(g => g.m_Destroyed);
        }

        private static void destroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                collectTree(go, tree);
                foreach (GameObject g in tree)
                {
                    g.m_Dying = true;
                    foreach (Component c in g.m_Components) c.m_Dying = true;
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray()) Refresh(c);
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c.m_Awoken && !c.m_Destroyed) c.EngineDestroy();
                    }
                }
                Transform parent = go.m_Transform.m_Parent;
                if (!ReferenceEquals(parent, null)) parent.m_Children.Remove(go.m_Transform);
                foreach (GameObject g in tree)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components) c.m_Destroyed = true;
                }
            }
            else if (obj is Component component)
            {
                component.m_Dying = true;
                Refresh(component);
                if (component.m_Awoken) component.EngineDestroy();
                if (!ReferenceEquals(component.m_GameObject, null)) component.m_GameObject.m_Components.Remove(component);
                component.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void collectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) collectTree(child.m_GameObject, tree);
        }

        /// <summary>Destroys everything at once, without messages (EngineHost.Reset).</summary>
        internal static void Clear()
        {
            foreach (GameObject g in gameObjects)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
            }
            gameObjects.Clear();
            components.Clear();
            pendingDestroy.Clear();
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool hasParent, bool worldPositionStays,
            Vector3 position, Quaternion rotation, bool setPose = false)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (ReferenceEquals(source, null) && original is Component comp) source = comp.m_GameObject;
            // Any other Object is only memberwise-copied and keeps its name, whereas Unity copies
            // its serialised data and names the copy with (Clone) appended.
            if (ReferenceEquals(source, null)) return original.ShallowCopy();

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> pairs = new List<Component>();
            GameObject root = cloneTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            for (int i = 0; i < pairs.Count; i += 2)
            {
                copyFields(pairs[i], pairs[i + 1], pairs[i].GetType(), map);
            }
            if (hasParent) root.m_Transform.SetParent(parent, worldPositionStays, false);
            if (setPose)
            {
                root.m_Transform.position = position;
                root.m_Transform.rotation = rotation;
            }
            RefreshTree(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> pairs)
        {
            GameObject go = new GameObject(source.m_Transform.GetType(), source.name);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            pairs.Add(source.m_Transform);
            pairs.Add(go.m_Transform);
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, copy);
                map[c] = copy;
                pairs.Add(c);
                pairs.Add(copy);
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childCopy = cloneTree(child.m_GameObject, map, pairs);
                childCopy.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return go;
        }

        private static bool isSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return isSerializableType(f.FieldType);
        }

        private static bool isSerializableType(Type t)
        {
            // Fields typed object or decimal count as serialised here and are copied into clones,
            // although Unity's serialiser skips both.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(object)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && isSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return isSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Copies the serialised fields of the whole class chain.</summary>
        private static void copyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!isSerialized(f)) continue;
                    f.SetValue(to, cloneValue(f.GetValue(from), map));
                }
            }
        }

        private static object cloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o)
            {
                Object counterpart;
                return map.TryGetValue(o, out counterpart) ? counterpart : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(cloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(cloneValue(item, map));
                return copy;
            }
            if (!isSerializableType(t)) return value;
            if (t.IsValueType)
            {
                // value is already a fresh box of the struct
                copyFields(value, value, t, map);
                return value;
            }
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            copyFields(value, instance, t, map);
            return instance;
        }
    }
}
