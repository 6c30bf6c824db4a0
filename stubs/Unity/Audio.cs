// Stand-ins for Unity's audio: clips with a length, sources that play them for that long, the
// listener, and mixers that keep their parameters and current snapshot (nothing is heard).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        float playedAt = float.MinValue;
        AudioClip playing;

        public AudioClip clip;
        public float volume = 1f;

        public bool isPlaying => playing != null && Time.time - playedAt < playing.length;

        public void Play() => Start(clip);
        public void PlayOneShot(AudioClip oneShot) => Start(oneShot);

        void Start(AudioClip audio)
        {
            playing = audio;
            playedAt = Time.time;
            Debug.Log($"Audio: {name} plays {audio?.name ?? "nothing"}");
        }
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>The snapshot last transitioned to.</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            // Every name is stored and true is returned; Unity's SetFloat returns false for a
            // parameter the mixer does not expose.
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;

        public void TransitionTo(float timeToReach)
        {
            // The snapshot takes over at once; Unity's mixer blends to it over timeToReach
            // seconds.
            audioMixer.currentSnapshot = this;
            Debug.Log($"Audio mix: {audioMixer.name} moves to {name} over {timeToReach}s");
        }
    }
}
