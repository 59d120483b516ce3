// Stand-in for UnityEngine's Resources (engine not available): art comes back as blank placeholders;
// prefabs and data exist only when the host registered them (EngineHost.RegisterResource).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static Resources() { EngineHost.Resetting += () => s_Loaded.Clear(); }

        internal static void Register(string path, Object asset) => s_Loaded[path + "|"] = asset;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (s_Loaded.TryGetValue(path + "|", out asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            string key = path + "|" + systemTypeInstance.FullName;
            if (s_Loaded.TryGetValue(key, out asset) && asset != null) return asset;
            asset = Placeholder(systemTypeInstance);
            if (asset == null) return null;
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            return s_Loaded[key] = asset;
        }

        // Blank art: a sprite over a 100x100 pixel texture (1x1 world units, centred pivot), a second of silence.
        static Object Placeholder(Type type)
        {
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            if (type == typeof(AudioClip)) return new AudioClip { samples = 44100, frequency = 44100 };
            return null;
        }
    }
}
