/*
 * Defines an asset that lists the scene names of one level, the scene to make active after
 * loading, and an event to raise when loading completes. The level system reads these through
 * read-only properties.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "LevelData", menuName = "poly/Level Management/Level Data")]
    public class LevelDataObject : ScriptableObject
    {
        [SerializeField] string alias;
        [EventDrawer(GameEventType.Generic)]
        [SerializeField] GameEvent loadCompleteEvent;
        [SerializeField] bool multipleEntry;
        [HideInInspector][SerializeField] List<string> scenes = new List<string>();
        [HideInInspector][SerializeField] string activeScene;

        public string Alias { get { return alias; } }
        public GameEvent LoadCompleteEvent { get { return loadCompleteEvent; } }
        /// <summary>
        /// An empty value leaves the current active scene unchanged after this level loads.
        /// </summary>
        public string ActiveScene { get { return activeScene; } }
        public List<string> Scenes { get { return scenes; } }

        public void Initialize()
        {

        }
    }
}
