/*
 * Loads lists of scene names additively, one after another, from a coroutine. The first list loads
 * on Start. Loading the second list first disables the menu's audio listener, then, after all its
 * scenes finish and a further delay, unloads the menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace polymorphic
{
    public class MainMenuLevelLoader : MonoBehaviour
    {
        public List<string> firstSet = new List<string>();
        public List<string> secondSet = new List<string>();
        public AudioListener mmListener;
        public string menu = "MainMenu";
        public float menuUnloadDelay = 1;

        private void Start()
        {
            LoadFirstSet();
        }

        public void LoadFirstSet()
        {
            StartCoroutine(LoadLevels(firstSet, false));
        }

        public void LoadSecondSet()
        {
            StartCoroutine(LoadLevels(secondSet, true));
        }

        public IEnumerator LoadLevels(List<string> levelsToLoad, bool unloadMainMenu)
        {
            if (unloadMainMenu)
            {
                // Turned off before the new scenes arrive, so the menu's listener is not active
                // alongside any listener those scenes bring.
                mmListener.enabled = false;
            }

            // Each scene is awaited frame by frame before the next starts, so scenes finish
            // loading in list order.
            foreach (string level in levelsToLoad)
            {
                AsyncOperation asyncLoadScene = SceneManager.LoadSceneAsync(level, LoadSceneMode.Additive);

                while (!asyncLoadScene.isDone)
                    yield return null;

                Debug.Log("MainMenuLevelLoader: Loaded " + level);
            }

            if (unloadMainMenu)
            {
                // The menu stays loaded for menuUnloadDelay seconds after the last scene of the
                // list finishes.
                yield return new WaitForSeconds(menuUnloadDelay);
                SceneManager.UnloadSceneAsync(menu);
            }
        }
    }
}
