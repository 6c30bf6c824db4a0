/*
 * Fades an AudioSource's volume from its current level to a target over a set time. Call SetTarget
 * and SetDuration before StartFade, which runs a coroutine that lerps the volume each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace polymorphic
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioHelper : MonoBehaviour
    {
        private AudioSource source;
        private float target;
        private float duration;

        private void OnEnable()
        {
            source = GetComponent<AudioSource>();
        }

        public void SetTarget(float _target)
        {
            target = _target;
        }

        public void SetDuration(float _duration)
        {
            duration = _duration;
        }

        public void StartFade()
        {
            StartCoroutine(Fade());
        }

        private IEnumerator Fade()
        {
            Debug.Log("starting fade");
            float progress = 0;
            // Duration is in seconds. For example, a duration of 2 gives a rate of 0.5, so at 60
            // frames per second progress grows by about 0.0083 a frame and the fade lasts about
            // 120 frames.
            float rate = 1 / duration;
            // The start volume is captured once, so each frame lerps from this fixed value.
            float start = source.volume;
            while (progress < 1)
            {
                progress += rate * Time.deltaTime;
                source.volume = Mathf.Lerp(start, target, progress);
                yield return null;
            }
            source.volume = target;
        }
    }
}
