/*
 * Runs a launch sequence that starts loading the first scene additively and, meanwhile, shows each
 * enabled logo in turn before raising the startup-loaded event. The core-loaded event fires
 * separately when the scene finishes loading, so the two events may arrive in either order. Stored
 * display and audio preferences are applied in Start, right after the sequence coroutine begins.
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
    public class StartupManager : MonoBehaviour
    {
        public LevelLoadEvent coreLoadedEvent;
        public LevelLoadEvent startupLoadedEvent;

        public string firstSceneToLoad = "Core";

        public List<StartupLogo> logos = new List<StartupLogo>();
        public AudioMixer audioMixer;
        public float timeBetweenLogos = 1f;

        void Start()
        {
            StartCoroutine(StartupSequence());
            LoadSettings();
        }

        IEnumerator StartupSequence()
        {
            StartCoroutine(LoadCore());

            yield return new WaitForSeconds(1);

            for (int i = 0; i < logos.Count; i++)
            {
                if (logos[i].show)
                {
                    StartCoroutine(FadeLogo(logos[i].image, logos[i].duration));
                    // Waits exactly as long as FadeLogo runs, plus the gap. FadeLogo takes a
                    // quarter of the duration to fade in, holds for the full duration and takes a
                    // quarter to fade out, so 1.5 times the duration. For example, a duration of 2
                    // and a gap of 1 wait 4 s. Logos with show off are skipped without any wait.
                    yield return new WaitForSeconds((logos[i].duration * 1.5f) + timeBetweenLogos);
                }
            }

            startupLoadedEvent.Raise(gameObject);
        }

        IEnumerator LoadCore()
        {
            AsyncOperation asyncLoadScene = SceneManager.LoadSceneAsync(firstSceneToLoad, LoadSceneMode.Additive);

            while (!asyncLoadScene.isDone)
                yield return null;

            coreLoadedEvent.Raise(gameObject);
        }

        IEnumerator FadeLogo(RawImage image, float duration)
        {
            float progress = 0;
            // A rate of 4 divided by duration, per second, makes each fade take a quarter of the
            // duration.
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
        /// Resolution applies only when both keys exist, and fullscreen defaults to on. Volume is
        /// stored as a linear factor and converted to decibels with 20·log10; for example, 0.5
        /// gives about −6 dB.
        /// </summary>
        public void LoadSettings()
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
}
