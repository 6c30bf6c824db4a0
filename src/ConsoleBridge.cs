/*
 * Controls the console game state: it opens the child QuantumConsole and frees the cursor when
 * active, closes the console when inactive, and returns to the previous game state on a Cancel or
 * Console press.
 */
using QFSW.QC;
using UnityEngine;

namespace polymorphic
{
    public class ConsoleBridge : GameControllerBase
    {
        private QuantumConsole console;

        protected override void ControllerStart()
        {
            controllerState = GameState.Console;
            console = GetComponentInChildren<QuantumConsole>();
        }

        protected override void ControllerUpdate()
        {
            if (playerInput.Cancel.WasPressed || playerInput.Console.WasPressed)
            {
                TransitionToState(GameManager.Main.PreviousGameState);
            }
        }

        protected override void SetControllerActive()
        {
            console.Activate();
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = true;
        }
        
        public override void SetControllerInactive()
        {
            console.Deactivate();
        }

        public override bool TransitionIsValid()
        {
            // Entry is allowed only in dev builds, and only if ControllerStart found a
            // QuantumConsole among the children.
            return GameManager.Main.IsDevBuild && console != null;
        }
    }
}
