// Stand-in for UnityEngine.AudioSource and AudioClip (Unity 4): keeps state; a clip "plays" for its length in real time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
        public int frequency = 44100;
        public int channels = 1;
        public int samples;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        bool playing;
        float startedAt;

        public bool isPlaying
        {
            get
            {
                if (!playing || Object.IsNull(clip)) return false;
                return loop || Time.realtimeSinceStartup - startedAt < clip.length;
            }
        }
        /// <summary>
        /// Setting time is ignored here, unlike Unity, which seeks within the clip.
        /// </summary>
        public float time { get { return isPlaying ? Time.realtimeSinceStartup - startedAt : 0f; } set { } }
        public void Play() { playing = true; startedAt = Time.realtimeSinceStartup; }
        /// <summary>
        /// The delay is ignored; Unity starts playback that many samples later.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }
}
