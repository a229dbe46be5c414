// Stand-in for UnityEngine.ParticleSystem, ParticleEmitter and ParticleAnimator: state only (nothing is drawn).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;
        public bool loop = true;
        public bool playOnAwake = true;
        public float duration;
        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        public void Play() { playing = true; }
        public void Play(bool withChildren) { playing = true; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { playing = false; }
        public void Pause() { playing = false; }
        public void Clear() { }
        /// <summary>
        /// Emit adds no particles here, unlike Unity, which emits count particles at once.
        /// </summary>
        public void Emit(int count) { }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
        public bool enabled = true;
        public void ClearParticles() { }
    }

    public class ParticleAnimator : Component
    {
        public bool autodestruct;
    }
}
