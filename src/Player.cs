namespace polymorphic
{
    /// <summary>
    /// Game state controller for play. The pause menu, console and event pad open from here.
    /// </summary>
    public class Player : GameControllerBase
    {
        protected override void ControllerStart()
        {
            controllerState = GameState.Player;
        }

        protected override void ControllerUpdate()
        {
            if (playerInput.Menu.WasPressed)
            {
                TransitionToState(GameState.Menu);
            }
            else if (playerInput.Console.WasPressed)
            {
                TransitionToState(GameState.Console);
            }
            else if (playerInput.EventPad.WasPressed)
            {
                TransitionToState(GameState.EventPad);
            }
        }
    }
}
