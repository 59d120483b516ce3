// Stand-in for UnityEngine.SceneManagement and AsyncOperation (engine not available): scenes are what the host registers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;
        internal LoadSceneMode m_Mode;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public static partial class EngineHost
    {
        // What a scene holds: loading it clears the scene's objects (not DontDestroyOnLoad ones), then runs build.
        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        internal int m_Index, m_Handle;
        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_Index; } }
        public int handle { get { return m_Handle; } }
        public bool isLoaded { get { return m_Handle != 0; } }
        public bool IsValid() { return m_Handle != 0; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object o) { return o is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        static readonly List<string> s_Names = new List<string>();
        static readonly List<Action> s_Builds = new List<Action>();
        static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static Scene s_Active = new Scene { m_Name = "", m_Index = -1, m_Handle = 1 };
        static int s_Handles = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCountInBuildSettings { get { return s_Names.Count; } }
        public static Scene GetActiveScene() { return s_Active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = Queue(sceneName, mode);
            if (op != null) op.progress = 0.9f;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Queue(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(NameOf(sceneBuildIndex), mode); }

        static string NameOf(int index) { return index >= 0 && index < s_Names.Count ? s_Names[index] : "#" + index; }

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            if (!s_Names.Contains(name))
            {
                Console.Error.WriteLine("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation { m_Scene = name, m_Mode = mode };
            s_Loads.Add(op);
            return op;
        }

        internal static void Register(string name, Action build)
        {
            int i = s_Names.IndexOf(name);
            if (i >= 0) s_Builds[i] = build;
            else { s_Names.Add(name); s_Builds.Add(build); }
        }

        internal static void ResetScenes()
        {
            s_Names.Clear(); s_Builds.Clear(); s_Loads.Clear();
            s_Active = new Scene { m_Name = "", m_Index = -1, m_Handle = ++s_Handles };
            sceneLoaded = null; sceneUnloaded = null;
        }

        // At the start of each frame: loads advance in order; the first one waits at 0.9 until its activation is allowed.
        internal static void ProcessLoads()
        {
            while (s_Loads.Count > 0)
            {
                AsyncOperation op = s_Loads[0];
                if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.3f); return; }
                if (!op.allowSceneActivation) return;
                s_Loads.RemoveAt(0);
                Activate(op);
            }
        }

        static void Activate(AsyncOperation op)
        {
            int index = s_Names.IndexOf(op.m_Scene);
            Scene scene = new Scene { m_Name = op.m_Scene, m_Index = index, m_Handle = ++s_Handles };
            if (op.m_Mode == LoadSceneMode.Single)
            {
                Scene old = s_Active;
                EngineHost.ClearScene();
                s_Active = scene;
                try { sceneUnloaded?.Invoke(old); }
                catch (Exception e) { EngineHost.Report(e); }
            }
            try { s_Builds[index]?.Invoke(); }
            catch (Exception e) { EngineHost.Report(e); }
            try { sceneLoaded?.Invoke(scene, op.m_Mode); op.Complete(); }
            catch (Exception e) { EngineHost.Report(e); }
        }
    }
}
