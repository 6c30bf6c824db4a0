/*
 * Runs a dev-only panel of buttons that each raise a GameEvent. At start, every one of the ten
 * banks is walked: buttons with an event get that event added to their EventSender and their text
 * set to the event's name, and buttons without one are hidden. While the panel is active the
 * container is shown and the cursor is free. Pressing EventPad or Cancel returns to the previous
 * state, which hides the panel and locks the cursor again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace polymorphic
{
    public class EventPad : GameControllerBase
    {
        public GameObject container;

        /// <summary>
        /// Keys are button GameObjects and values are the events they raise; ControllerStart hands
        /// all ten banks to InitializeButtons in the same way.
        /// </summary>
        public Dictionary<GameObject, GameEvent> bank1 = new Dictionary<GameObject, GameEvent>();

        public Dictionary<GameObject, GameEvent> bank2 = new Dictionary<GameObject, GameEvent>();

        public Dictionary<GameObject, GameEvent> bank3 = new Dictionary<GameObject, GameEvent>();

        public Dictionary<GameObject, GameEvent> bank4 = new Dictionary<GameObject, GameEvent>();

        public Dictionary<GameObject, GameEvent> bank5 = new Dictionary<GameObject, GameEvent>();

        public Dictionary<GameObject, GameEvent> bank6 = new Dictionary<GameObject, GameEvent>();

        public Dictionary<GameObject, GameEvent> bank7 = new Dictionary<GameObject, GameEvent>();

        public Dictionary<GameObject, GameEvent> bank8 = new Dictionary<GameObject, GameEvent>();

        public Dictionary<GameObject, GameEvent> bank9 = new Dictionary<GameObject, GameEvent>();

        public Dictionary<GameObject, GameEvent> bank10 = new Dictionary<GameObject, GameEvent>();

        protected override void ControllerStart()
        {
            controllerState = GameState.EventPad;
            InitializeButtons(bank1);
            InitializeButtons(bank2);
            InitializeButtons(bank3);
            InitializeButtons(bank4);
            InitializeButtons(bank5);
            InitializeButtons(bank6);
            InitializeButtons(bank7);
            InitializeButtons(bank8);
            InitializeButtons(bank9);
            InitializeButtons(bank10);
        }

        protected override void ControllerUpdate()
        {
            if (playerInput.EventPad.WasPressed || playerInput.Cancel.WasPressed)
            {
                TransitionToState(GameManager.Main.PreviousGameState);
            }
        }

        protected override void SetControllerActive()
        {
            container.SetActive(true);
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = true;
        }

        public override void SetControllerInactive()
        {
            container.SetActive(false);
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        public override bool TransitionIsValid()
        {
            // Both a dev build and dev mode must be on for the panel to open.
            return GameManager.Main.IsDevBuild && GameManager.Main.DevMode;
        }

        private void InitializeButtons(Dictionary<GameObject, GameEvent> bank)
        {
            foreach (var kvp in bank)
            {
                // A button with no event is hidden rather than left unlabeled and inert.
                if (kvp.Value == null)
                {
                    kvp.Key.SetActive(false);
                    continue;
                }
                // Each key needs an EventSender component and a TextMeshProUGUI on itself or a
                // child, otherwise these lookups return null and the call throws.
                kvp.Key.GetComponent<EventSender>().gameEvents.Add(kvp.Value);
                kvp.Key.GetComponentInChildren<TextMeshProUGUI>().text = kvp.Value.name;
            }
        }
    }
}
