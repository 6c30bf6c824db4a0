/*
 * Counts how many times each GameEvent has been raised and carries those counts across saves.
 * Initialize reads GameManager.Main, so Main must already be set when it runs. It hooks the
 * tracker to the level and save systems: a load started from the menu empties the counts, and a
 * save writes them to PlayerPrefs keyed by event name. A game load reads them back onto the
 * GameEvent assets currently loaded in memory.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace polymorphic
{
    public class GameEventTracker : SerializedMonoBehaviour
    {
        /// <summary>
        /// Keyed by the GameEvent asset itself; an event never raised has no entry and reads as 0
        /// in GetEventCount.
        /// </summary>
        [SerializeField] private Dictionary<GameEvent, int> trackedEventDatabase = new Dictionary<GameEvent, int>();

        public void Initialize()
        {
            GameManager.Main.Level.OnLoadFromMenuStart += ResetList;
            GameManager.Main.Saver.OnSaveGame += Save;
            GameManager.Main.Level.OnLoadGame += Load;
        }

        // Released at destroy: Initialize runs once, so a disable must not drop the hooks.
        private void OnDestroy()
        {
            GameManager.Main.Level.OnLoadFromMenuStart -= ResetList;
            GameManager.Main.Saver.OnSaveGame -= Save;
            GameManager.Main.Level.OnLoadGame -= Load;
        }

        /// <summary>
        /// Counts are stored by event name, as "name=count" pairs joined by ";".
        /// </summary>
        private void Save()
        {
            var counts = new List<string>();
            foreach (var kvp in trackedEventDatabase)
            {
                counts.Add(kvp.Key.name + "=" + kvp.Value);
            }
            PlayerPrefs.SetString("EventCounts", string.Join(";", counts));
        }

        /// <summary>
        /// Restores the stored count of every loaded event whose name was saved.
        /// </summary>
        private void Load()
        {
            var counts = new Dictionary<string, int>();
            foreach (var pair in PlayerPrefs.GetString("EventCounts").Split(';', System.StringSplitOptions.RemoveEmptyEntries))
            {
                // The last '=' splits the pair, so a name that itself contains '=' still parses:
                // for "door=open=3" the name is "door=open" and the count is 3.
                int split = pair.LastIndexOf('=');
                counts[pair.Substring(0, split)] = int.Parse(pair.Substring(split + 1));
            }

            // Entries are only added or overwritten here, never removed, so an event absent from
            // the saved string keeps whatever count it had before the load.
            foreach (var gameEvent in Resources.FindObjectsOfTypeAll<GameEvent>())
            {
                if (counts.ContainsKey(gameEvent.name))
                {
                    trackedEventDatabase[gameEvent] = counts[gameEvent.name];
                }
            }
        }

        private void ResetList()
        {
            trackedEventDatabase.Clear();
        }

        public void SetEventRaised(GameEvent target)
        {
            // The first raise adds the entry with 1 and each later raise adds one, so three calls
            // give 3.
            if (trackedEventDatabase.ContainsKey(target) == false)
            {
                trackedEventDatabase.Add(target,1);
            }
            else
            {
                trackedEventDatabase[target]++;
            }
        }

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
