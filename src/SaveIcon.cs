/*
 * Holds the UI parts of one save slot entry; Initialize sets its text and icon sprite, and
 * SetHighlightState shows or hides the highlight image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace polymorphic
{
    public class SaveIcon : MonoBehaviour
    {
        public TextMeshProUGUI textMesh;
        public Image iconImage;
        public RawImage playerSigil;
        public Image iconHighlight;
        public Button button;
        public float aspectRatio;

        public void Initialize(string iconText, Sprite icon)
        {
            textMesh.SetText(iconText);
            iconImage.sprite = icon;
        }

        public void SetHighlightState(bool state)
        {
            iconHighlight.enabled = state;
        }
    }
}
