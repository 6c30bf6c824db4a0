using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace polymorphic
{
    /// <summary>
    /// Drives the story: fades the current scene out, swaps in a new CYOA_Data, fades its body in
    /// line by line, then shows its choice buttons or auto-advances.
    /// </summary>
    public class CYOA_Manager : MonoBehaviour
    {

        #region Variables
        [SerializeField] float fadeTime = 1f;
        [SerializeField] float hangTime = 0.5f;
        [SerializeField] CYOA_Data startData;
        [SerializeField] CYOA_Data currentData;
        [SerializeField] TMP_FontAsset defaultFont;
        [SerializeField] float defaultFontSize;
        [SerializeField] Color32 defaultFontColor;

        [SerializeField] TextMeshProUGUI body;
        [SerializeField] CanvasGroup bodyCanvas;

        [SerializeField] GameObject[] buttons;
        [SerializeField] TextMeshProUGUI[] buttonTexts;
        [SerializeField] CanvasGroup[] buttonCanvases;

        [SerializeField] bool isTransitioning;
        [SerializeField] int activeBodyTexts;
        [SerializeField] int activeButtons;

        [SerializeField] CYOA_Data testData;

        GameEventTracker gameEventTracker;
        #endregion

        #region Methods

        void Start()
        {
            // gameEventTracker is looked up after the first transition starts; the coroutine only
            // runs up to its first yield here, so nothing in it needs the tracker yet.
            FollowLink(startData);
            gameEventTracker = FindAnyObjectByType<GameEventTracker>();
        }

        // Sets the text and canvas groups using the test data
        void LoadTestData()
        {
            if (!testData)
            {
                return;
            }

            ClearData();

            var newBody = testData.body;
            // Counts "<line" occurrences: a body with "<line1>a<line2>b" splits into three pieces,
            // so lineCount is 2.
            int lineCount = newBody.Split("<line", System.StringSplitOptions.None).Length - 1;

            // Remove the line segmenting tags for static display
            for (int i = 1; i <= lineCount; i++)
            {
                newBody = newBody.Replace($"<line{i}>", "");
            }

            body.text = newBody;
            bodyCanvas.alpha = 1;

            body.font = testData.font ? testData.font : defaultFont;
            body.fontSize = testData.fontSize > 0 ? testData.fontSize : defaultFontSize;
            body.alignment = testData.alignment;

            // Assumes choices.Length is no larger than buttonCanvases and buttonTexts; a longer
            // choices array indexes past them.
            for (int i = 0; i < testData.choices.Length; i++)
            {
                buttonCanvases[i].alpha = 1;
                buttonTexts[i].text = testData.choices[i].text;
            }
        }

        // Sets the text and canvas groups to their blank states
        void ClearData()
        {
            body.text = "";
            bodyCanvas.alpha = 0;

            body.font = defaultFont;
            body.fontSize = defaultFontSize;
            body.alignment = TextAlignmentOptions.Center;

            foreach (var item in buttonTexts)
            {
                item.text = "";

            }

            foreach (var item in buttonCanvases)
            {
                item.alpha = 0;

            }
        }

        public void FollowLink(int target)
        {
            Debug.Log($"Following ID {target}");

            // A click during a transition is dropped whole, so its chosen event isn't raised again.
            if (isTransitioning) { return; }

            // A choice whose text is exactly "Exit" quits instead of following a link, so no link,
            // condition or chosen event is handled for it.
            if (currentData.choices[target].text == "Exit")
            {
                Application.Quit();
                return;
            }

            // Handles conditional node traversal
            if (currentData.choices[target].type == CYOA_Choice.LinkType.Single)
            {
                FollowLink(currentData.choices[target].linkA);
            }
            else if (GameManager.Main.EventTracker.GetEventCount(currentData.choices[target].conditionalEvent) > 0)
            {
                FollowLink(currentData.choices[target].linkB);
            }
            else
            {
                FollowLink(currentData.choices[target].linkA);
            }

            // The chosen event is raised after FollowLink has started the next transition, while
            // currentData still refers to the scene the choice came from.
            if (currentData.choices[target].chosenEvent)
            {
                // triggers the event, if any
                currentData.choices[target].chosenEvent.Raise(this);
            }
        }

        // Starts the coroutine for transitioning the text canvases
        public void FollowLink(CYOA_Data data)
        {
            // Clicks during a transition are dropped, so one choice can't start overlapping fades.
            if (isTransitioning) { return; }

            StartCoroutine(Transition(data));
        }

        /// <summary>
        /// Loads the passed in data, and transitions from the current text and button states to their new states.
        /// </summary>
        IEnumerator Transition(CYOA_Data data)
        {
            isTransitioning = true;

            // Fades advance by rate per second: with fadeTime 1 a fade takes one second, with 0.5
            // it takes half a second.
            float rate = 1f / fadeTime;
            float progress = 0;

            // Cache button alpha values since they may not all be 1 at the moment
            var initialButtonCanvasValues = new float[buttonCanvases.Length];
            for (int i = 0; i < buttonCanvases.Length; i++)
            {
                initialButtonCanvasValues[i] = buttonCanvases[i].alpha;
            }


            // Fade out body and buttons
            while (progress < 1f)
            {
                progress += rate * Time.deltaTime;

                bodyCanvas.alpha = Mathf.Lerp(1f, 0f, progress);

                for (int i = 0; i < buttonCanvases.Length; i++)
                {
                    // Buttons already hidden stay at 0 instead of being lerped from their cached
                    // value.
                    if (buttonCanvases[i].alpha > 0)
                    {
                        buttonCanvases[i].alpha = Mathf.Lerp(initialButtonCanvasValues[i], 0f, progress);

                    }
                }

                yield return null;
            }

            // Store data now that we are hidden from the user
            currentData = data;

            // Hide and reset values to be manipulated below
            activeBodyTexts = 0;
            activeButtons = 0;


            // Display relevant buttons and set button text
            foreach (var item in data.choices)
            {
                // Only choices with a link and non-empty text get a button; they fill buttons from
                // index 0 with no gaps, so activeButtons is both the count and the next free slot.
                if (item.linkA != null && item.text.Length > 0)
                {
                    buttonTexts[activeButtons].text = item.text;
                    activeButtons++;
                }
            }

            // Clear text
            body.text = "";
            // Set body to visible
            bodyCanvas.alpha = 1;

            // Set body text display settings
            body.font = currentData.font ? currentData.font : defaultFont;
            body.fontSize = currentData.fontSize > 0 ? currentData.fontSize : defaultFontSize;
            body.alignment = currentData.alignment;


            // Hang before text appears
            yield return new WaitForSeconds(hangTime);

            // Fade in the body of text line by line
            var newBody = currentData.body;

            // Lines are numbered from 1 by their "<lineN>" tag; each tag is later rewritten into a
            // TMP alpha tag, so the body must use consecutive numbers 1..N.
            int lineCount = newBody.Split("<line", System.StringSplitOptions.None).Length - 1;
            progress = 0f;
            int currentLine = 1;

            while (currentLine <= lineCount)
            {
                Debug.Log($"Current line: {currentLine}");

                while (progress < 1f)
                {
                    progress += rate * Time.deltaTime;

                    // Check and replace fading text segments on every pass
                    string segmentString = currentData.body;

                    // The whole body is rebuilt from currentData.body each frame so earlier
                    // replacements never pile up.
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
                            // Progress maps to a two-digit hex alpha: progress 0.5 gives Lerp
                            // 127.5, ceiled to 128, written "80".
                            string progressText = ConvertToHex(Mathf.CeilToInt(Mathf.Lerp(0, 255, progress)));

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

                    body.text = segmentString;


                    yield return null;
                }

                progress = 0f;

                yield return new WaitForSeconds(currentData.segmentFadeDelay);

                // onto next segment
                currentLine++;
            }

            // With autoAdvance above zero, buttons are never shown; after the pause the first
            // choice is followed automatically.
            if (data.autoAdvance > 0)
            {
                // Pause here
                yield return new WaitForSeconds(currentData.autoAdvance);

                // Cleared before FollowLink(0) because the nested call would otherwise be rejected
                // by the isTransitioning guard.
                isTransitioning = false;

                // go to the next log
                FollowLink(0);
            }
            else
            {
                // Pause here before showing buttons
                yield return new WaitForSeconds(data.buttonFadeDelay);

                // Show buttons in order
                for (currentLine = 0; currentLine < activeButtons; currentLine++)
                {
                    // Show the button through a fade
                    progress = 0f;
                    // Buttons fade in one after another, each taking the full fade time.
                    while (progress < 1f)
                    {
                        progress += rate * Time.deltaTime;
                        buttonCanvases[currentLine].alpha = Mathf.Lerp(0f, 1f, progress);

                        yield return null;
                    }


                }
                isTransitioning = false;
            }
        }

        string ConvertToHex(int input)
        {
            // "X2" pads to two uppercase hex digits, as the TMP alpha tag needs; 255 gives "FF", 5
            // gives "05".
            return input.ToString("X2");
        }
        #endregion
    }

}
