/*
 * A helper for a TextMeshProUGUI. It logs the text's word and line counts at start and from the
 * context menu, and a Fade context command raises the component's alpha from zero toward one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace polymorphic
{
    public class TMPManipulator : MonoBehaviour
    {
        public TextMeshProUGUI tmp;

        // Start is called before the first frame update
        void Start()
        {
            Manipulate();
        }

        [ContextMenu("Print Info")]
        public void Manipulate()
        {
            Debug.Log($"Word count is {tmp.textInfo.wordCount}");
            Debug.Log($"Line count {tmp.textInfo.lineCount}");
        }

        [ContextMenu("Fade")]
        void StartFade()
        {
            StartCoroutine(Fade());
        }


        IEnumerator Fade()
        {
            // At a rate of 0.5 per second, progress reaches 1 after about two seconds.
            var rate = .5f;
            float progress = 0f;
            while (progress < 1)
            {
                progress += rate * Time.deltaTime;
                // Only the first wordCount entries are words; the array keeps spare entries past them.
                var textInfo = tmp.textInfo;
                for (int i = 0; i < textInfo.wordCount; i++)
                {
                    textInfo.wordInfo[i].textComponent.alpha = progress;
                }

                yield return null;
            }
        }
    }
}
