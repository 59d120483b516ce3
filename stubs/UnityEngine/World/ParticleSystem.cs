// Stand-in for UnityEngine's ParticleSystem (engine not available): a playing flag and a particle count; nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float m_Duration = 5f;

        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }
        public float emissionRate { get; set; } = 10f;
        public MainModule main { get { return new MainModule(this); } }

        public void Play() { isPlaying = true; }
        public void Clear() { particleCount = 0; }
        /// <summary>
        /// emitParams is ignored in this stub, unlike Unity, which gives the particles its
        /// velocity.
        /// </summary>
        public void Emit(EmitParams emitParams, int count) { particleCount += count; }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public float duration { get { return m_System.m_Duration; } }
        }

        public struct EmitParams
        {
            public Vector3 velocity { get; set; }
        }
    }
}
