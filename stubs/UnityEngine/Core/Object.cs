// Stand-in for UnityEngine's Object (engine not available): identity, Unity's null rule, Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only HideAndDontSave is declared here, with the same value as in Unity, which also has other
    /// flags; the hideFlags property below just stores the value and changes nothing about saving
    /// or display.
    /// </summary>
    public enum HideFlags { HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId;
        int m_InstanceID = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return m_InstanceID; }
        public override int GetHashCode() { return m_InstanceID; }
        public override string ToString() { return Alive(this) ? name + " (" + GetType().FullName + ")" : "null"; }

        internal static bool Alive(Object o) { return (object)o != null && !o.m_Destroyed; }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public static bool operator ==(Object x, Object y)
        {
            bool xl = Alive(x), yl = Alive(y);
            if (!xl || !yl) return xl == yl;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return Alive(o); }

        // Destruction: queued for the end of the frame; DestroyImmediate acts now.
        public static void Destroy(Object obj) { if (Alive(obj)) EngineHost.QueueDestroy(obj); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component c ? c.gameObject : null);
            if (!Alive(go)) return;
            if (go.transform.parent != null) { Console.Error.WriteLine("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_DontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineHost.FindAll(type)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in EngineHost.FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        // Instantiate: GameObjects and components clone their whole hierarchy; other objects are copied memberwise.
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, true, position, rotation); }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = ++s_NextId;
            copy.m_Destroyed = false;
            return copy;
        }
    }

    // Copies objects the way Unity's serializer does for Instantiate.
    static class Cloner
    {
        sealed class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_Stubs = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                // A plain memberwise copy shares every reference-type field, such as lists and
                // arrays, with the original, whereas Unity copies a ScriptableObject through
                // serialization, so its serialized collections are separate in the clone.
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) EngineHost.InitScriptable(so);
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(new RefEq());
            GameObject root;
            GameObject.s_Building++;
            try
            {
                root = CopyTree(srcRoot, map);
                root.name = srcRoot.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, src.GetType(), map, 0);
                Transform t = root.transform;
                if (parent != null) t.SetParent(parent, worldStays);
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            }
            finally { GameObject.s_Building--; }
            root.Activated();
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer; go.m_ActiveSelf = src.m_ActiveSelf;
            go.transform.CopyLocal(src.transform);
            map[src.transform] = go.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        // Serialized fields of a game type: public or [SerializeField], not static/readonly/[NonSerialized].
        // Stand-in types (this assembly) copy all their fields but [NonSerialized] ones, as the engine's own types keep their state.
        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                bool stub = t.Assembly == s_Stubs;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized) continue;
                    if (stub) { list.Add(f); continue; }
                    if (f.IsInitOnly) continue;
                    if (!f.IsPublic && !HasAttr(f, "SerializeField") && !HasAttr(f, "SerializeReference")) continue;
                    if (!Serializable(f.FieldType, 0)) continue;
                    list.Add(f);
                }
            }
            s_Fields[type] = result = list.ToArray();
            return result;
        }

        static bool HasAttr(MemberInfo m, string name)
        {
            foreach (object a in m.GetCustomAttributes(true))
                if (a.GetType().Name == name || a.GetType().Name == name + "Attribute") return true;
            return false;
        }

        static bool Serializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && Serializable(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && Serializable(t.GetGenericArguments()[0], 1);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable || (t.Assembly == s_Stubs && (t.IsValueType || (t.Namespace ?? "").StartsWith("UnityEngine")));
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(type))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth, f.DeclaringType.Assembly == s_Stubs));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth, bool stub)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            // A persistent listener aimed at an object inside the copy is aimed at its copy, as in Unity.
            object target;
            if (v is Delegate d) return d.Target is Object && map.TryGetValue(d.Target, out target) ? Delegate.CreateDelegate(t, target, d.Method) : v;
            if (v is Object o)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : v;
            }
            if (depth > 8) return stub ? v : null;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, stub), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) copy.Add(CopyValue(e, map, depth + 1, stub));
                return copy;
            }
            if (t.IsValueType && t.Assembly == s_Stubs) return v;
            if (!Serializable(t, 1)) return stub ? v : null;
            object inst = t.IsValueType ? Activator.CreateInstance(t) : CreateObject(t);
            CopyFields(v, inst, t, map, depth + 1);
            return inst;
        }

        static object CreateObject(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
        }
    }
}
