using UnityEngine;

namespace polymorphic
{
    /// <summary>
    /// Holds one clip per ClipType, indexed by the ClipType's value, and plays them on a source.
    /// </summary>
    [CreateAssetMenu(fileName = "AudioObject", menuName = "poly/Audio/Audio Object")]
    public class AudioObject : ScriptableObject
    {
        public AudioClip[] clips = new AudioClip[4];

        public void Play(AudioSource source)
        {
            Play(source, false, ClipType.A);
        }

        /// <summary>
        /// A one-shot leaves the source's own clip in place.
        /// </summary>
        public void Play(AudioSource source, bool oneShot, ClipType type)
        {
            AudioClip clip = clips[(int)type];

            if (oneShot)
            {
                source.PlayOneShot(clip);
            }
            else
            {
                source.clip = clip;
                source.Play();
            }
        }
    }
}
