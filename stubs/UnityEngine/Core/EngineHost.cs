// Stand-in for Unity's player loop (engine not available): the host's controls, lifecycle dispatch, Time, Application, ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static partial class EngineHost
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        }

        static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Ticking = new List<Component>();
        static readonly List<Object> s_Destroys = new List<Object>();

        internal static double s_Time, s_FixedTime, s_Unscaled, s_LevelLoadTime;
        internal static float s_Delta, s_UnscaledDelta, s_TimeScale = 1f;
        internal const float FixedDelta = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixed;
        static string s_DataPath = Path.Combine(Path.GetTempPath(), "unity-persistent-data");

        public static event Action Resetting;
        public static event Action FixedStepped;
        public static event Action Updated;
        public static event Action FrameEnded;
        public static string DataPath { get { return s_DataPath; } set { s_DataPath = value; } }
        public static float FrameTime { get; set; } = 1f / 60f;
        public static bool QuitRequested { get; internal set; }
        public static Exception LastException { get; set; }

        // A GameObject that stands for a prefab asset: never active in the scene, survives scene loads, only copied by Instantiate.
        public static GameObject NewPrefab(string name, params Type[] components) { return new GameObject(name, components, true); }

        public static void Reset()
        {
            for (int pass = 0; pass < 3; pass++)
                foreach (GameObject go in s_Objects.ToArray()) if (Object.Alive(go) && go.transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear(); s_Ticking.Clear(); s_Destroys.Clear(); Coroutine.s_All.Clear();
            s_Time = s_FixedTime = s_Unscaled = s_LevelLoadTime = 0;
            s_Delta = s_UnscaledDelta = 0f; s_TimeScale = 1f; s_FrameCount = 0;
            FrameTime = 1f / 60f;
            QuitRequested = false;
            Application.targetFrameRate = -1;
            SceneManager.ResetScenes();
            LastException = null;
            Raise(Resetting);
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        public static void RunFrame()
        {
            s_FrameCount++;
            s_UnscaledDelta = FrameTime;
            s_Unscaled += FrameTime;
            s_Delta = FrameTime * s_TimeScale;
            s_Time += s_Delta;
            SceneManager.ProcessLoads();
            // Fixed steps catch up with no upper bound, so a long FrameTime such as 1 second gives
            // 50 FixedUpdate calls in one frame, unlike Unity, which caps the time a frame may add
            // with Time.maximumDeltaTime.
            while (s_FixedTime + FixedDelta <= s_Time + 1e-7)
            {
                s_FixedTime += FixedDelta;
                s_InFixed = true;
                try
                {
                    RunStarts();
                    foreach (Component c in s_Ticking.ToArray()) if (Running(c)) Call(c, MessagesOf(c.GetType()).FixedUpdate);
                    Raise(FixedStepped);
                }
                finally { s_InFixed = false; }
            }
            RunStarts();
            Pass(m => m.Update);
            Coroutine.RunPass();
            Raise(Updated);
            Pass(m => m.LateUpdate);
            ProcessDestroys();
            Raise(FrameEnded);
            s_Ticking.RemoveAll(c => !Object.Alive(c));
            s_Objects.RemoveAll(g => !Object.Alive(g));
        }

        static bool Running(Component c) { return Object.Alive(c) && c.m_Started && c.m_OnEnabled; }

        // A pass calls only the behaviours running when it began: one enabled during the pass waits for the next frame.
        static void Pass(Func<Messages, MethodInfo> message)
        {
            foreach (Component c in s_Ticking.FindAll(Running)) if (Running(c)) Call(c, message(MessagesOf(c.GetType())));
        }

        static void RunStarts()
        {
            foreach (Component c in s_Ticking.ToArray())
            {
                if (!Object.Alive(c) || c.m_Started || !c.m_OnEnabled) continue;
                c.m_Started = true;
                object r = Call(c, MessagesOf(c.GetType()).Start);
                if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && Object.Alive(mb)) mb.StartCoroutine(e);
            }
        }

        static void Raise(Action handlers)
        {
            if (handlers == null) return;
            foreach (Action a in handlers.GetInvocationList())
            {
                try { a(); }
                catch (Exception e) { Report(e); }
            }
        }

        // ---- objects ----
        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject go in s_Objects.ToArray()) if (Object.Alive(go)) yield return go;
        }
        // Active objects and their components of that type.
        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                else foreach (Component c in go.m_Components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            }
        }
        internal static void Awoken(Component c)
        {
            Messages m = MessagesOf(c.GetType());
            if (m.Start != null || m.Update != null || m.LateUpdate != null || m.FixedUpdate != null) s_Ticking.Add(c);
        }

        internal static void QueueDestroy(Object obj) { s_Destroys.Add(obj); }

        static void ProcessDestroys()
        {
            while (s_Destroys.Count > 0)
            {
                Object o = s_Destroys[0];
                s_Destroys.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                if (go.transform.m_Parent != null) go.transform.SetParentRaw(null);
                List<Component> all = go.Collect(typeof(Component), int.MaxValue, true);
                foreach (Component c in all) c.Disable(true);
                foreach (Component c in all) if (c.m_Awoken && Object.Alive(c)) { c.m_Awoken = false; Call(c, MessagesOf(c.GetType()).OnDestroy); }
                foreach (Component c in all) { c.m_Destroyed = true; c.gameObject.m_Destroyed = true; }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Console.Error.WriteLine("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                c.Disable(true);
                if (c.m_Awoken && Object.Alive(c)) Call(c, MessagesOf(c.GetType()).OnDestroy);
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    Call(obj, MessagesOf(obj.GetType()).OnDisable);
                    Call(obj, MessagesOf(obj.GetType()).OnDestroy);
                }
                obj.m_Destroyed = true;
            }
        }

        internal static void InitScriptable(ScriptableObject so)
        {
            Call(so, MessagesOf(so.GetType()).Awake);
            Call(so, MessagesOf(so.GetType()).OnEnable);
        }

        internal static void QuitAll()
        {
            if (QuitRequested) return;
            foreach (GameObject go in AllObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToArray()) if (c is MonoBehaviour) Call(c, MessagesOf(c.GetType()).OnApplicationQuit);
            QuitRequested = true;
        }

        // Scene loads: everything not kept by DontDestroyOnLoad (and not a prefab) goes.
        internal static void ClearScene()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (Object.Alive(go) && go.transform.m_Parent == null && !go.m_DontDestroy && !go.m_IsAsset) DestroyNow(go);
            s_LevelLoadTime = s_Time;
        }

        // ---- messages by reflection ----
        internal static Messages MessagesOf(Type type)
        {
            Messages m;
            if (s_Messages.TryGetValue(type, out m)) return m;
            m = new Messages
            {
                Awake = FindMethod(type, "Awake", 0), OnEnable = FindMethod(type, "OnEnable", 0), Start = FindMethod(type, "Start", 0),
                Update = FindMethod(type, "Update", 0), LateUpdate = FindMethod(type, "LateUpdate", 0), FixedUpdate = FindMethod(type, "FixedUpdate", 0),
                OnDisable = FindMethod(type, "OnDisable", 0), OnDestroy = FindMethod(type, "OnDestroy", 0), OnApplicationQuit = FindMethod(type, "OnApplicationQuit", 0),
            };
            s_Messages[type] = m;
            return m;
        }

        // An instance method of that name in the class chain taking `parameters` arguments (0 or 1).
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == parameters && !mi.IsGenericMethodDefinition) { found = mi; break; }
            s_Methods[key] = found;
            return found;
        }

        internal static object Call(object target, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (Exception e) { Report(e); }
            return null;
        }

        internal static bool SendTo(Component c, string method, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), method, 1) ?? FindMethod(c.GetType(), method, 0);
            if (m == null) return false;
            Call(c, m, value);
            return true;
        }

        // Like Unity's console: an exception in game code is logged and the loop goes on; the last one is kept for tests.
        internal static void Report(Exception e)
        {
            LastException = e;
            Debug.LogException(e);
        }
    }

    public class Time
    {
        public static float time { get { return (float)(EngineHost.s_InFixed ? EngineHost.s_FixedTime : EngineHost.s_Time); } }
        public static float deltaTime { get { return EngineHost.s_InFixed ? EngineHost.FixedDelta : EngineHost.s_Delta; } }
        public static float unscaledDeltaTime { get { return EngineHost.s_UnscaledDelta; } }
        /// <summary>
        /// The fixed step stays at 0.02 seconds because this property has no setter, whereas Unity
        /// lets scripts set Time.fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime { get { return EngineHost.FixedDelta; } }
        public static float timeScale { get { return EngineHost.s_TimeScale; } set { EngineHost.s_TimeScale = Math.Max(0f, value); } }
        public static int frameCount { get { return EngineHost.s_FrameCount; } }
        /// <summary>
        /// This counts only the FrameTime added by each RunFrame, so it stands still between
        /// frames, unlike Unity, where it follows the wall clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)EngineHost.s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(EngineHost.s_Time - EngineHost.s_LevelLoadTime); } }
    }

    public class Application
    {
        /// <summary>
        /// The folder is whatever EngineHost.DataPath holds, by default a temp subfolder, and is
        /// created on each read, rather than Unity's per-application folder.
        /// </summary>
        public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.DataPath); return EngineHost.DataPath; } }
        public static bool isPlaying { get { return !EngineHost.QuitRequested; } }
        /// <summary>
        /// The value is kept but nothing reads it: frame length comes only from
        /// EngineHost.FrameTime, whereas Unity paces frames by it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Here Quit only sends OnApplicationQuit to MonoBehaviours on active objects and turns
        /// isPlaying false, once; nothing is disabled or destroyed and frames go on if the host
        /// keeps running them, whereas a Unity player ends, calling OnDisable and OnDestroy, and
        /// the editor ignores Quit.
        /// </summary>
        public static void Quit() { EngineHost.QuitAll(); }
        /// <summary>
        /// The URL is only written to the console and no browser opens, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.InitScriptable(so);
            return so;
        }
    }
}
