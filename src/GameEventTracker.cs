using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace polymorphic
{
    /// <summary>
    /// Counts how many times each GameEvent has been raised since the last load started from the
    /// menu.
    /// </summary>
    public class GameEventTracker : SerializedMonoBehaviour
    {
        [SerializeField] private Dictionary<GameEvent, int> trackedEventDatabase = new Dictionary<GameEvent, int>();

        public void Initialize()
        {
            GameManager.Main.Level.OnLoadFromMenuStart += ResetList;
        }

        private void OnDisable()
        {
            GameManager.Main.Level.OnLoadFromMenuStart -= ResetList;
        }


        private void Save()
        {

        }

        private void Load()
        {

        }

        private void ResetList()
        {
            trackedEventDatabase.Clear();
        }

        /// <summary>
        /// An event not yet seen starts at 1, so a count of 0 only ever means never raised.
        /// </summary>
        public void SetEventRaised(GameEvent target)
        {
            if (trackedEventDatabase.ContainsKey(target) == false)
            {
                trackedEventDatabase.Add(target,1);
            }
            else
            {
                trackedEventDatabase[target]++;
            }
        }

        /// <summary>
        /// An event that was never raised returns 0 instead of throwing.
        /// </summary>
        public int GetEventCount(GameEvent target)
        {
            int value = 0;
            if (trackedEventDatabase.ContainsKey(target))
            {
                value = trackedEventDatabase[target];
            }
            return value;
        }
    }
}
