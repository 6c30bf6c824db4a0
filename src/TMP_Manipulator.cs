/*
 * Fades in data.body one numbered segment at a time by rewriting each "<lineN>" marker into a
 * TextMeshPro alpha tag on every frame. FadeText counts the markers. For each line it ramps that
 * line's alpha from 00 to FF over fadeDuration, while earlier lines stay at FF and later ones at
 * 00, and it pauses for fadeDuration between lines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace polymorphic
{
    public class TMP_Manipulator : MonoBehaviour
    {
        public TextMeshProUGUI tmp;
        public CYOA_Data data;
        string originalText;
        public float fadeDuration = 1f;


        // Start is called before the first frame update
        void Start()
        {
            Arrange();
        }

        string ConvertToHex(int input)
        {
            return input.ToString("X2");
        }

        /// <summary>
        /// Parses a base-16 string; for example, "FF" gives 255.
        /// </summary>
        int ConvertToInt(string input)
        {
            return System.Convert.ToInt32(input, 16);
        }

        void Arrange()
        {
            StartCoroutine(FadeText());
        }

        IEnumerator FadeText()
        {
            // Cache text
            originalText = data.body;

            // Counts markers by splitting on "<line": a body with three markers splits into 4
            // pieces, giving 3. Markers must be numbered 1 to N, since only those numbers are
            // replaced.
            var lineCount = originalText.Split("<line", System.StringSplitOptions.None).Length - 1;

            var rate = 1 / fadeDuration;
            var progress = 0f;
            for (int currentLine = 1; currentLine <= lineCount; currentLine++)
            {
                Debug.Log($"Current line: {currentLine}");

                while (progress < 1f)
                {
                    progress += rate * Time.deltaTime;

                    // Check and replace fading text segments on every pass
                    var segmentString = originalText;

                    for (int i = 1; i <= lineCount; i++)
                    {
                        if (i < currentLine)
                        {
                            // Replace text to full fade
                            segmentString = segmentString.Replace($"<line{i}>",
                            "<alpha=#ff>");
                        }
                        else if (i == currentLine)
                        {
                            // Example: progress 0.5 gives 127.5, which rounds up to 128, or hex
                            // "80". Lerp clamps its input, so the last frame gives FF.
                            var progressText = ConvertToHex(Mathf.CeilToInt(Mathf.Lerp(0, 255, progress)));

                            // Replace text to changing fade
                            segmentString = segmentString.Replace($"<line{i}>",
                            $"<alpha=#{progressText}>");
                        }
                        else
                        {
                            // Replace text to hidden
                            segmentString = segmentString.Replace($"<line{i}>",
                            "<alpha=#00>");
                        }
                    }

                    tmp.text = segmentString;

                    yield return null;
                }

                // Reset so that the next line's fade starts from zero.
                progress = 0f;

                yield return new WaitForSeconds(fadeDuration);
            }
        }
    }
}
