// Stand-in for Unity's audio: AudioSource, AudioClip, AudioListener and UnityEngine.Audio's AudioMixerGroup.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        int samples, frequency;
        public float length => (float)samples / frequency;

        /// <summary>
        /// channels and stream are dropped, while Unity's AudioClip keeps them. length is still
        /// samples / frequency, as in Unity.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    /// <summary>Plays in real time (not scaled by timeScale) while AudioListener.pause is off.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public bool isPlaying => playing;
        bool playing;
        float played, length;

        public void Play()
        {
            if (!isActiveAndEnabled || clip == null) return;
            playing = true;
            played = 0f;
            length = clip.length;
        }

        public void Stop() => playing = false;

        internal override void EngineUpdate()
        {
            if (!playing || AudioListener.pause) return;
            played += Time.unscaledDeltaTime * Mathf.Abs(pitch);
            if (played + 1e-4f < length) return; // float steps: 50 x 0.02 s count as 1 s
            if (loop && length > 0f) played %= length; else playing = false;
        }

        protected internal override void OnEngineDisable() => playing = false;
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
