/*
 * Runs enterActions when the game state changes to targetState and exitActions when it changes
 * away from it, following GameManager's state-change callback while the component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

namespace polymorphic
{
    public class GameStateEffector : MonoBehaviour
    {
        [SerializeField]
        GameState targetState;

        // Note: these can't detect event origin
        [SerializeField]
        UnityEvent enterActions, exitActions;

        private void OnEnable()
        {
            // Subscribes on every enable, as OnDisable unsubscribes.
            GameManager.Main.OnGameStateChanged += Execute;
        }

        private void OnDisable()
        {
            GameManager.Main.OnGameStateChanged -= Execute;
        }

        /// <summary>
        /// Both checks run on each change, so if the previous and the current state are both
        /// targetState, enter runs first and exit second.
        /// </summary>
        void Execute()
        {
            if (GameManager.Main.GameState == targetState)
            {
                // Entering
                enterActions?.Invoke();
            }

            if (GameManager.Main.PreviousGameState == targetState)
            {
                // Exiting
                exitActions?.Invoke();
            }
        }

    }
}
