/*
 * Defines an editor-created asset holding one page of branching text: display settings, body text,
 * fade delays and a list of choices, each with text, two page links, two game events and a Single
 * or Conditional type.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "CYOA_data", menuName = "poly/CYOA/CYOA_Data")]
    public class CYOA_Data : ScriptableObject
    {
        public float autoAdvance;
        public TMP_FontAsset font;
        public float fontSize;
        public Sprite bgImage;

        [TextArea(8, 20)]
        public string body;

        public float buttonFadeDelay = 2;
        public float segmentFadeDelay = 1;
        public TextAlignmentOptions alignment = TextAlignmentOptions.Center;

        /// <summary>
        /// Starts with one empty slot, so a new asset shows a single choice.
        /// </summary>
        public CYOA_Choice[] choices = new CYOA_Choice[1];
    }

    [System.Serializable]
    public class CYOA_Choice
    {
        public enum LinkType
        {
            Single,
            Conditional
        }

        public LinkType type;
        public string text;
        public CYOA_Data linkA;
        public GameEvent chosenEvent;
        public CYOA_Data linkB;
        public GameEvent conditionalEvent;
    }
}
