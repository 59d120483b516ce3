// Stand-in for what Unity's editor, project settings and scenes provide to the services above (engine not available).
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Project settings: names a user layer (8..31) for LayerMask.NameToLayer/GetMask.
        public static void SetLayerName(int layer, string name) => LayerMask.s_Names[layer] = name ?? "";

        // What Resources.Load(path) finds (a prefab or data asset the host built); cleared by Reset.
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

        // A listener wired in the inspector (a scene's persistent call).
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.AddPersistent(call);
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => unityEvent.AddPersistent(call);
        // A persistent call of a method that takes no argument, on an event that passes one.
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction call) => unityEvent.AddPersistent(call);
    }
}
