/*
 * Shows one uppercase status line in dev builds, made of the date, the app version and optional
 * game and Steam text. In a non-dev build Start hides the text and stops there. Otherwise it
 * subscribes to configuration changes, so the line follows the local player symbol and player
 * count.
 */
using System;
using TMPro;
using UnityEngine;

namespace polymorphic
{
    public class InfoText : MonoBehaviour
    {
        [SerializeField] private bool active = false;
        TextMeshProUGUI infoText;
        //uses
        string date;
        string version;
        string gameInfo;
        string steamInfo;
        private void Start()
        {
            infoText = GetComponentInChildren<TextMeshProUGUI>();

            if (!GameManager.Main.IsDevBuild)
            {
                infoText.enabled = false;
                return;
            }

            date = DateTime.Now.ToShortDateString();
            version = Application.version;

            GameManager.Main.OnGameConfigurationChanged += UpdateGameText;

            // With active off the text is hidden, though later updates still rewrite its content.
            if (active)
            {
                SetText();
            }
            else
            {
                infoText.enabled = false;
            }
        }

        // Released at destroy: Start subscribes once, so a disable must not drop the hook.
        private void OnDestroy()
        {
            GameManager.Main.OnGameConfigurationChanged -= UpdateGameText;
        }

        private void UpdateGameText()
        {
            // For local ID 1 and four players this reads "LP sqr/4", displayed as LP SQR/4.
            gameInfo = "LP " + GameManager.Main.LocalPlayerSymbol + "/" + GameManager.Main.PlayerCount;
            SetText();
        }

        public void UpdateGameText(string newText)
        {
            if (!GameManager.Main.IsDevBuild)
            {
                return;
            }

            gameInfo = newText;
            SetText();
        }

        public void UpdateSteamText(string newText)
        {
            if (!GameManager.Main.IsDevBuild)
            {
                return;
            }

            steamInfo = newText;
            SetText();
        }

        private void SetText()
        {
            string setText = date + " | v" + version;

            // Segments never set are skipped, so the line may hold only the date and version.
            if (gameInfo != null)
            { 
                setText += " | " + gameInfo;
            }

            if (steamInfo != null)
            {
                setText += " | " + steamInfo;
            }

            infoText.text = setText.ToUpper();
        }
    }
}
