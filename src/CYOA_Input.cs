/*
 * Quits the application once Escape has been held for quitHoldTime seconds, and fades a quit
 * prompt in and out while the key is down. Update adds up the hold time and resets it as soon as
 * the key is released. The isFading flag keeps more than one FadeText coroutine from running at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace polymorphic
{
    public class CYOA_Input : MonoBehaviour
    {
        #region Variables
        public float quitHoldTime = 1f;
        private float timeQuitHasBeenHeld;
        private bool isQuitting;

        public CanvasGroup quitText;

        bool isFading;

        #endregion

        #region Methods

        private void Update()
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                if (!isFading)
                {
                    StartCoroutine(FadeText());
                }

                timeQuitHasBeenHeld += Time.deltaTime;
                // isQuitting stops the log and the quit call from repeating on later frames while
                // the key stays down.
                if (timeQuitHasBeenHeld >= quitHoldTime && !isQuitting)
                {
                    Log.Info(this, "Quitting game", Log.Source.Generic, Log.Color.White);
                    isQuitting = true;
                    // quit game

                    Application.Quit();
                }
            }
            else
            {
                timeQuitHasBeenHeld = 0f;
            }
        }

        IEnumerator FadeText()
        {
            isFading = true;
            // At a rate of 4 per second each fade takes about a quarter second; at 60 fps,
            // progress grows by about 0.067 per frame.
            float rate = 4f;
            float progress = 0f;
            while (progress < 1f)
            {
                progress += rate * Time.deltaTime;
                quitText.alpha = Mathf.Lerp(0, 1, progress);

                yield return null;
            }

            // The prompt stays fully visible for quitHoldTime before it fades out, whether or not
            // the key is still held.
            yield return new WaitForSeconds(quitHoldTime);

            progress = 0f;

            while (progress < 1f)
            {
                progress += rate * Time.deltaTime;
                quitText.alpha = Mathf.Lerp(1, 0, progress);

                yield return null;
            }

            quitText.alpha = 0;
            isFading = false;
        }

        #endregion
    }
}
