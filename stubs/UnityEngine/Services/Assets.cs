// Stand-in for UnityEngine's asset classes (engine not available): Texture, Texture2D, Sprite, AudioClip, Material, Shader, TextAsset.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is kept and no pixel data is allocated, unlike Unity, which creates the
        /// texture's pixels.
        /// </summary>
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        // In pixels from the rect's bottom-left corner.
        public Vector2 pivot { get; private set; }
        // In world units: the rect scaled by pixelsPerUnit, around the pivot.
        public Bounds bounds => new Bounds((Vector3)((rect.size * 0.5f - pivot) / pixelsPerUnit),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        // pivot is given relative to the rect (0..1), as Unity takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; internal set; }
        public int frequency { get; internal set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        // The property names the shader declares; a placeholder declares none.
        readonly List<string> m_Properties = new List<string>();

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
        /// <summary>
        /// Unlike Unity, which returns null for a shader it cannot find, this stub creates, names
        /// and caches an empty shader for any name, so it never returns null.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Found.TryGetValue(name, out s) || s == null) s_Found[name] = s = new Shader { name = name };
            return s;
        }
        public int FindPropertyIndex(string propertyName) => m_Properties.IndexOf(propertyName);
        public int GetPropertyNameId(int propertyIndex) => PropertyToID(m_Properties[propertyIndex]);
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Values = new Dictionary<int, object>(source.m_Values);
        }

        public void SetFloat(string name, float value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetInt(int nameID, int value) => m_Values[nameID] = (float)value;
        public void SetVector(int nameID, Vector4 value) => m_Values[nameID] = value;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
}
