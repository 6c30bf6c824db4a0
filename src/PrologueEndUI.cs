/*
 * Plays the closing logo of the prologue. StartEndLogoAnimation runs two coroutines side by side.
 * The fade coroutine plays the end audio, fades the canvas in, holds for logoTime seconds, then
 * fades it out. The scale coroutine grows the logo from its current scale by the factor
 * scaleAmount.
 */
using System.Collections;
using UnityEngine;

namespace polymorphic
{
    public class PrologueEndUI : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvas;

        [SerializeField]
        private RectTransform logoRect;

        [SerializeField]
        private float logoTime;

        [SerializeField]
        private float scaleAmount;

        [SerializeField]
        private float scaleSpeed;

        [SerializeField]
        private float fadeSpeed;

        [SerializeField]
        private AudioSource endAudio;

        public void StartEndLogoAnimation()
        {
            StartCoroutine(EndLogoFade());
            StartCoroutine(EndLogoScale());
        }

        private IEnumerator EndLogoFade()
        {
            endAudio.Play();

            // fadeSpeed acts as a duration in seconds: a value of 2 gives a rate of 0.5, so each
            // fade takes about 2 seconds.
            var rate = 1.0f / fadeSpeed;
            var progress = 0.0f;
            while (progress < 1.0f)
            {
                progress += rate * Time.deltaTime;
                canvas.alpha = progress;
                yield return null;
            }
            // Sets exactly 1 because the last step can pass it.
            canvas.alpha = 1f;

            // The same rate is reused for the fade-out, so both fades last equally long.
            yield return new WaitForSeconds(logoTime);

            progress = 0.0f;
            while (progress < 1.0f)
            {
                progress += rate * Time.deltaTime;
                canvas.alpha = 1f - progress;
                yield return null;
            }
            canvas.alpha = 0f;
        }

        private IEnumerator EndLogoScale()
        {
            var rate = 1.0f / scaleSpeed;
            var progress = 0.0f;
            var start = logoRect.localScale;
            // Each axis is multiplied by scaleAmount; a start scale of 1 with scaleAmount 1.2 ends
            // at 1.2. Vector3.Lerp clamps progress to 1, so the last frame lands on the end value.
            var end = Vector3.Scale(start, new Vector3(scaleAmount, scaleAmount, scaleAmount));
            while (progress < 1.0f)
            {
                progress += rate * Time.deltaTime;
                logoRect.localScale = Vector3.Lerp(start, end, progress);
                yield return null;
            }
        }
    }
}
