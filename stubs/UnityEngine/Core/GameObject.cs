// Stand-in for UnityEngine's GameObject, Component, Behaviour and MonoBehaviour (engine not available).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true, m_DontDestroy, m_IsAsset;
        internal static int s_Building;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object", false) { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components, false) { }
        // An asset (a prefab) is never active in the scene, so its components wake only in copies.
        internal GameObject(string name, Type[] components, bool asset) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            m_IsAsset = asset;
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            Attach(m_Transform);
            EngineHost.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        /// <summary>
        /// Any integer is stored as the layer here, while Unity accepts only layers 0 to 31 and
        /// reports an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// This stub stores any string as the tag and turns null into "Untagged", whereas Unity
        /// throws when the tag has not been defined in its tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.gameObject.m_ActiveSelf || (t.m_Parent == null && t.gameObject.m_IsAsset)) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) { if (was) Deactivated(); else Activated(); }
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        // Awake/OnEnable for everything in this hierarchy that is now active (idempotent).
        internal void Activated()
        {
            if (s_Building > 0 || !Alive(this) || !activeInHierarchy) return;
            foreach (Component c in m_Components.ToArray()) c.Activate();
            foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.Activated();
        }

        internal void Deactivated()
        {
            foreach (Component c in m_Components.ToArray()) c.Disable(true);
            foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.Deactivated();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform)) ReplaceTransform();
                return m_Transform;
            }
            foreach (object a in type.GetCustomAttributes(true))
                if (a.GetType().Name == "RequireComponent" || a.GetType().Name == "RequireComponentAttribute")
                    foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (f.FieldType == typeof(Type) && f.GetValue(a) is Type req && GetComponent(req) == null) AddComponent(req);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (s_Building == 0 && activeInHierarchy) c.Activate();
            return c;
        }

        void ReplaceTransform()
        {
            Transform old = m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.localPosition = old.m_LocalPosition;
            m_Components[0] = m_Transform = rt;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), 0, true)); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<Component> l = Collect(typeof(T), 1, includeInactive);
            return l.Count > 0 ? (T)(object)l[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(Collect(typeof(T), int.MaxValue, includeInactive)); }

        // Depth-first: this object's components, then (up to maxDepth) its children's.
        internal List<Component> Collect(Type type, int maxDepth, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            Collect(type, maxDepth, includeInactive, list);
            return list;
        }
        void Collect(Type type, int maxDepth, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) { list.Add(c); if (maxDepth == 1) return; }
            if (maxDepth == 0) return;
            foreach (Transform child in m_Transform.m_Children)
            {
                child.gameObject.Collect(type, maxDepth, includeInactive, list);
                if (maxDepth == 1 && list.Count > 0) return;
            }
        }
        static T[] Cast<T>(List<Component> list)
        {
            T[] r = new T[list.Count];
            for (int i = 0; i < r.Length; i++) r[i] = (T)(object)list[i];
            return r;
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour && Alive(c)) received |= EngineHost.SendTo(c, methodName, value);
            // When no MonoBehaviour has the method, this stub writes the error to the standard
            // error stream, where Unity would log it through its own console.
            if (!received && options == SendMessageOptions.RequireReceiver)
                Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                Transform t = go.m_Transform;
                int i = path.Length - 2;
                for (; i >= 0 && path[i].Length > 0; i--)
                {
                    t = t.m_Parent;
                    if (t == null || t.name != path[i]) break;
                }
                if (i < 0 || (path[i].Length == 0 && i == 0 && t.m_Parent == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_OnEnabled, m_Started;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        internal virtual bool IsEnabled { get { return true; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        // Awake once, then OnEnable if enabled; called when the object is active in the hierarchy.
        internal void Activate()
        {
            if (!Alive(this) || !m_GameObject.activeInHierarchy) return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                EngineHost.Awoken(this);
                EngineHost.Call(this, EngineHost.MessagesOf(GetType()).Awake);
            }
            if (Alive(this) && !m_OnEnabled && IsEnabled && m_GameObject.activeInHierarchy)
            {
                m_OnEnabled = true;
                EngineHost.Call(this, EngineHost.MessagesOf(GetType()).OnEnable);
            }
        }

        internal void Disable(bool deactivating)
        {
            if (deactivating && this is MonoBehaviour mb) mb.StopAllCoroutines();
            if (!m_OnEnabled) return;
            m_OnEnabled = false;
            EngineHost.Call(this, EngineHost.MessagesOf(GetType()).OnDisable);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal override bool IsEnabled { get { return m_Enabled; } }
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject == null || GameObject.s_Building > 0 || !m_GameObject.activeInHierarchy) return;
                if (value) Activate(); else Disable(false);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.m_Done = true; }
        public void StopAllCoroutines() { foreach (Coroutine c in Coroutine.s_All) if (c.m_Owner == this) c.m_Done = true; }
    }
}
