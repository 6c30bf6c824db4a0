/*
 * Controller for the loading game state; when made active, it locks the mouse cursor to the centre
 * of the view and hides it.
 */
using UnityEngine;

namespace polymorphic
{
    public class LoadingController : GameControllerBase
    {
        protected override void ControllerStart()
        {
            controllerState = GameState.Loading;
        }

        protected override void SetControllerActive()
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }
}
