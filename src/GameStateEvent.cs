using UnityEngine;

namespace polymorphic
{
    /// <summary>
    /// Event that carries a GameState target to listeners.
    /// </summary>
    [CreateAssetMenu(fileName = "GameStateEvent", menuName = "poly/Events/GameState Event")]
    public class GameStateEvent : GameEvent
    {
        public GameState targetState;
        public GameStateEventOptions gameStateEventOptions;

        public override void Raise(Object sender)
        {
            // listeners is initialised to a list, so this guard does not stop raises with no
            // listeners.
            if (listeners == null) { Log.Warning(this, "No listeners for this GameState"); return; }

            gameStateEventOptions.sender = (sender == null) ? this : sender;
            gameStateEventOptions.targetState = targetState;
            Execute(gameStateEventOptions);
        }

        /// <summary>
        /// This overload sets the associated GameState with this event, it is not for specifying handling sources
        /// </summary>
        public void Raise(Object sender, GameState _targetState)
        {
            if (listeners == null) { Log.Warning(this, "No listeners for this GameState"); return; }

            // Overwrites the asset's targetState, so later plain Raise calls reuse this state.
            targetState = _targetState;

            // No null fallback here, unlike the one-argument overload.
            gameStateEventOptions.sender = sender;
            gameStateEventOptions.targetState = targetState;

            Execute(gameStateEventOptions);
        }

        public override void Call(EventListener target)
        {
            // plug our gameState options into the sent options
            target.OnEventRaised(this, source, gameStateEventOptions);
        }
    }

}
