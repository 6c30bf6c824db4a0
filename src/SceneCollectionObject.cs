/*
 * Asset that pairs a list of scene names with a load-complete event and an unload-complete event,
 * all set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "SceneCollection", menuName = "poly/Scene/Scene Collection")]
    public class SceneCollectionObject : ScriptableObject
    {
        public GameEvent loadCompleteEvent;
        public GameEvent unloadCompleteEvent;
        public List<string> scenes = new List<string>();
    }
}
