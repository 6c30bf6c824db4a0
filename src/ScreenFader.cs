/*
 * Fades a full-screen colour overlay in or out through a CanvasGroup, shaping progress with an
 * animation curve; a fade in picks black or white and enables the canvas, and a finished fade to
 * clear disables it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace polymorphic
{
    [RequireComponent(typeof(Canvas), typeof(CanvasGroup), typeof(RawImage))]
    public class ScreenFader : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private RawImage image;

        [SerializeField] private AnimationCurve fadeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        private bool isFading;

        #region Unity Methods ------------------------------------
        private void OnValidate()
        {
            canvas = GetComponent<Canvas>();
            canvasGroup = GetComponent<CanvasGroup>();
            image = GetComponent<RawImage>();
        }
        #endregion
        #region Control Methods -----------------------------------
        /// <summary>
        /// Ignored while a fade runs. The direction comes from the current alpha, so this brightens
        /// the overlay only when its alpha is exactly 0; otherwise the same call fades it out.
        /// </summary>
        public void FadeInBlack(float speed)
        {
            if(isFading) return;

            canvas.enabled = true;
            image.color = Color.black;
            StartCoroutine(FadeScreen(speed));
        }

        public void FadeInWhite(float speed)
        {
            if(isFading) return;

            canvas.enabled = true;
            image.color = Color.white;
            StartCoroutine(FadeScreen(speed));
        }

        public void FadeOut(float speed)
        {
            if(isFading) return;

            StartCoroutine(FadeScreen(speed));
        }

        /// <summary>
        /// speed is the duration in seconds: speed 0.5 gives a rate of 2, so progress reaches 1
        /// after about half a second. The target is 1 when alpha is exactly 0 and 0 otherwise, and
        /// fadeCurve maps linear progress to the blend factor.
        /// </summary>
        private IEnumerator FadeScreen(float speed)
        {
            isFading = true;
            float rate = 1/speed;
            float progress = 0;

            float start = canvasGroup.alpha;
            float end = canvasGroup.alpha == 0 ? 1 : 0;

            while(progress < 1)
            {
                progress += rate * Time.deltaTime;
                canvasGroup.alpha = Mathf.Lerp(start, end, fadeCurve.Evaluate(progress));
                yield return null;
            }

            canvasGroup.alpha = end;

            if(end == 0) { canvas.enabled = false; }
            isFading = false;
        }
        #endregion
    }
}
