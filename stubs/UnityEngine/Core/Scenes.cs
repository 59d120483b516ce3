// Stand-in for UnityEngine.SceneManagement and AsyncOperation (engine not available): scenes are what the host registers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string m_Scene;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static partial class EngineHost
    {
        // What a scene holds: loading it clears the scene's objects (not DontDestroyOnLoad ones), then runs build.
        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }
    }
}

namespace UnityEngine.SceneManagement
{
    // A Single load replaces the active scene's objects.
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name; } }
    }

    public static class SceneManager
    {
        static readonly List<string> s_Names = new List<string>();
        static readonly List<Action> s_Builds = new List<Action>();
        static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static Scene s_Active = new Scene { m_Name = "" };

        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() { return s_Active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// The mode argument is ignored and each load acts as Single; Unity's LoadSceneMode also
        /// has Additive, which this stub does not declare.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = LoadSceneAsync(sceneName);
            if (op != null) op.progress = 0.9f;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!s_Names.Contains(sceneName))
            {
                Console.Error.WriteLine("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation { m_Scene = sceneName };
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
            s_Active = new Scene { m_Name = "" };
            sceneUnloaded = null;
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
            Scene old = s_Active;
            EngineHost.ClearScene();
            s_Active = new Scene { m_Name = op.m_Scene };
            try { sceneUnloaded?.Invoke(old); }
            catch (Exception e) { EngineHost.Report(e); }
            try { s_Builds[s_Names.IndexOf(op.m_Scene)]?.Invoke(); }
            catch (Exception e) { EngineHost.Report(e); }
            op.progress = 1f;
        }
    }
}
