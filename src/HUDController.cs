/*
 * Fades the HUD canvas in when the game enters the Player state and out when it leaves. It listens
 * to GameManager state changes once Initialize has subscribed.
 */
using System.Collections;
using UnityEngine;

namespace polymorphic
{
    public class HUDController : MonoBehaviour
    {
        [SerializeField]
        private float fadeTime;

        [SerializeField]
        private CanvasGroup hudCanvas;

        public bool IsHUDActive { get; private set; }

        public void Initialize()
        {
            hudCanvas.alpha = 0f;
            IsHUDActive = false;
            GameManager.Main.OnGameStateChanged += ShowHideHUD;

            // On a direct editor load, the current state is applied at once instead of waiting for
            // the next state change.
            if (GameManager.Main.IsEditorDirectLoad)
            {
                ShowHideHUD();
            }
        }

        private void ShowHideHUD()
        {
            if (GameManager.Main.GameState == GameState.Player)
            {
                if (!IsHUDActive)
                {
                    StartCoroutine(FadeHUD());
                }
            }
            else
            {
                if (IsHUDActive)
                {
                    StartCoroutine(FadeHUD());
                }
            }
        }

        private IEnumerator FadeHUD()
        {
            // With fadeTime 0.5, progress gains 2 per second, so a fade lasts about half a second.
            var rate = 1.0f / fadeTime;
            var progress = 0.0f;

            var start = hudCanvas.alpha;
            var end = IsHUDActive ? 0 : 1;
            // The flag flips as the fade starts, so ShowHideHUD won't start a second fade toward
            // the same target while this one runs.
            IsHUDActive = !IsHUDActive;

            while (progress < 1.0f)
            {
                progress += rate * Time.deltaTime;
                hudCanvas.alpha = Mathf.Lerp(start, end, progress);
                yield return null;
            }
            // Snaps to the exact end value, since the last step can overshoot 1.
            hudCanvas.alpha = end;
        }
    }
}
