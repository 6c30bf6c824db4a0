/*
 * Plays the launch sequence while the core level loads. StartupSequence starts the level system's
 * startup load, fades the splash screen in and holds it for at least minHangTime. It then waits
 * until every core scene is loaded, fades out the splash screen and then the background, and
 * raises the startup-complete event. Skip stops the sequence and jumps straight to its end state.
 * StartupLogo describes one logo image with a show flag and a display time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace polymorphic
{
    public class Startup : MonoBehaviour
    {
        [SerializeField] LevelSystem levelLoader;
        [SerializeField] GameEvent teleportPlayerToDefaultEvent;
        [SerializeField] GameEvent startupCompleteEvent;

        [SerializeField] List<StartupLogo> logos = new List<StartupLogo>();
        [SerializeField] CanvasGroup splashScreen;
        [SerializeField] CanvasGroup background;
        [SerializeField] AudioMixer audioMixer;
        [SerializeField] float fadeTime = 0.5f;
        [SerializeField] float minHangTime = 2f;
        [SerializeField] float timeBetweenLogos = 1f;

        IEnumerator startupCoroutine;
        bool hasSkipped = false;

        void Start()
        {
            startupCoroutine = StartupSequence();
            StartCoroutine(startupCoroutine);
        }

        IEnumerator StartupSequence()
        {
            Log.Info(this, "Initializing startup sequence");
            Debug.Log("Initializing startup sequence");
            levelLoader.StartLoadStartup();

            // Each fade advances by rate per second; with a fadeTime of 0.5, the rate is 2, so a
            // fade spans about 0.5 s. Lerp clamps the overshoot on the last frame.
            float rate = 1 / fadeTime;
            float progress = 0;

            while (progress < 1)
            {
                progress += rate * Time.deltaTime;
                splashScreen.alpha = Mathf.Lerp(0, 1, progress);
                yield return null;
            }

            // The hang runs before the core check, so the splash screen stays up at least this
            // long even if loading finished earlier.
            yield return new WaitForSeconds(minHangTime);

            while (!levelLoader.CoreIsLoaded)
                yield return null;

            progress = 0;

            while (progress < 1)
            {
                progress += rate * Time.deltaTime;
                splashScreen.alpha = Mathf.Lerp(1, 0, progress);
                yield return null;
            }

            splashScreen.alpha = 0;

            progress = 0;

            while (progress < 1)
            {
                progress += rate * Time.deltaTime;
                background.alpha = Mathf.Lerp(1, 0, progress);
                yield return null;
            }

            background.alpha = 0;

            startupCompleteEvent.Raise(gameObject);
            hasSkipped = true;
        }

        /// <summary>
        /// Stops the stored coroutine, makes both screens transparent at once and raises the same
        /// completion event that ends the full sequence.
        /// </summary>
        void Skip()
        {
            StopCoroutine(startupCoroutine);
            splashScreen.alpha = 0;
            background.alpha = 0;
            startupCompleteEvent.Raise(this);
            hasSkipped = true;
        }

        /// <summary>
        /// Fades the image from transparent white to opaque, holds it for the given duration, then
        /// fades it back out. A rate of 4 divided by duration makes each fade take a quarter of the
        /// duration; for example, 2 s gives 0.5 s in, 2 s held and 0.5 s out.
        /// </summary>
        IEnumerator FadeLogo(RawImage image, float duration)
        {
            float progress = 0;
            float rate = 1 / duration * 4;
            Color color = new Color(1, 1, 1, 0);
            image.color = color;

            while (progress < 1)
            {
                progress += rate * Time.deltaTime;
                color.a = progress;
                image.color = color;
                yield return null;
            }

            yield return new WaitForSeconds(duration);

            progress = 1;

            while (progress > 0)
            {
                progress -= rate * Time.deltaTime;
                color.a = progress;
                image.color = color;
                yield return null;
            }
        }

        /// <summary>
        /// Applies the resolution only when both width and height keys exist. Fullscreen uses a
        /// stored int where any nonzero value means on, and defaults to on. Master volume converts
        /// a linear factor to decibels with 20·log10; for example, 1 gives 0 dB and the default of
        /// 2 gives about +6 dB.
        /// </summary>
        private void LoadSettings()
        {
            if (PlayerPrefs.HasKey("ResolutionPreferenceWidth")
                && PlayerPrefs.HasKey("ResolutionPreferenceHeight"))
            {
                Screen.SetResolution(
                PlayerPrefs.GetInt("ResolutionPreferenceWidth")
                , PlayerPrefs.GetInt("ResolutionPreferenceHeight")
                , Screen.fullScreen);
            }

            if (PlayerPrefs.HasKey("FullscreenPreference"))
            {
                Screen.fullScreen = Convert.ToBoolean(PlayerPrefs.GetInt("FullscreenPreference"));
            }
            else
            {
                Screen.fullScreen = true;
            }

            if (PlayerPrefs.HasKey("VolumePreference"))
                audioMixer.SetFloat("MasterVolume", Mathf.Log10(PlayerPrefs.GetFloat("VolumePreference")) * 20);
            else
                audioMixer.SetFloat("MasterVolume", Mathf.Log10(2) * 20);
        }
    }

    [System.Serializable]
    public class StartupLogo
    {
        public RawImage image;
        public bool show;
        public float duration;
    }
}
