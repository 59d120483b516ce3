// Stand-in for UnityEngine's Gradient and LayerMask (engine not available).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_Color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        // Finds the keys around t: i and i + 1 with fraction f.
        void Segment(Func<int, float> time, int count, float t, out int i, out float f)
        {
            f = 0f;
            for (i = 0; i < count; i++) if (time(i) >= t) break;
            if (i == count) { i = count - 1; return; }
            if (i == 0) return;
            float t0 = time(i - 1), t1 = time(i);
            f = t1 > t0 ? (t - t0) / (t1 - t0) : 1f;
            i--;
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            int i; float f;
            Segment(k => m_Color[k].time, m_Color.Length, time, out i, out f);
            Color c = f > 0f ? Color.LerpUnclamped(m_Color[i].color, m_Color[i + 1].color, f) : m_Color[i].color;
            Segment(k => m_Alpha[k].time, m_Alpha.Length, time, out i, out f);
            c.a = f > 0f ? Mathf.LerpUnclamped(m_Alpha[i].alpha, m_Alpha[i + 1].alpha, f) : m_Alpha[i].alpha;
            return c;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers; the project's own layers are named through EngineHost.SetLayerName.
        internal static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        int m_Mask;
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            if (!string.IsNullOrEmpty(layerName)) for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            // A null array throws NullReferenceException in this foreach, while Unity's GetMask
            // throws ArgumentNullException.
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
