/*
 * Runs a save as a coroutine. It sets IsSaving, raises the start event and renders a screenshot
 * from the player camera. It then calls each OnSaveGame subscriber, one per frame, before clearing
 * the flag and announcing completion through an event and a callback. Other systems, such as the
 * level system, join a save by subscribing to OnSaveGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace polymorphic
{
    public class SaveSystem : MonoBehaviour
    {
        [SerializeField] GameEvent OnSaveStartEvent;
        [SerializeField] GameEvent OnSaveFinishedEvent;

        public delegate void SaveGame();
        public event SaveGame OnSaveGame;
        public Action OnSaveGameFinished;

        public bool IsSaving { get; private set; }

        public void Initialize()
        {
            IsSaving = false;
        }

        public void StartSave()
        {
            StartCoroutine(Save());
        }

        IEnumerator Save()
        { 
            IsSaving = true;

            if (OnSaveStartEvent)
                OnSaveStartEvent.Raise(this);

            SaveScreenshot();

            // Each handler gets its own frame, so a save with three subscribers spans at least
            // three frames.
            foreach (SaveGame @event in OnSaveGame.GetInvocationList())
            {
                @event();
                yield return null;
            }

            IsSaving = false;

            if (OnSaveFinishedEvent)
                OnSaveFinishedEvent.Raise(this);

            OnSaveGameFinished?.Invoke();
        }

        private void SaveScreenshot()
        {
            // Needs a camera object at this exact hierarchy path. The camera renders into a 1024
            // by 1024 render texture with a 16-bit depth buffer, which is then read back into a
            // texture.
            Camera camera = GameObject.Find("Player/CameraRoot/CameraControls/PlayerCamera").GetComponent<Camera>();

            // RenderTexture object that will be used to render.
            const int width = 1024, height = 1024;
            RenderTexture renderTexture = new RenderTexture(width, height, 16);
            camera.targetTexture = renderTexture;

            // render and store output in a texture.
            RenderTexture.active = renderTexture;
            camera.Render();
            Texture2D outputTexture = new Texture2D(width, height);
            Rect readRect = new Rect(0, 0, width, height);
            outputTexture.ReadPixels(readRect, 0, 0);

            RenderTexture.active = null;
            camera.targetTexture = null;

            Destroy(outputTexture);
            Destroy(renderTexture);
        }
    }
}
