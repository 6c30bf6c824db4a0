/*
 * Holds constant folder paths under Assets/_Data for event, object data and spatial assets.
 */
using UnityEngine;

namespace polymorphic
{
    public class DataUtility : MonoBehaviour
    {
        public const string gameEventAssetPath = "Assets/_Data/Events/";
        public const string interactableDataObjectPath = "Assets/_Data/ObjectData/";
        public const string spatialDataPath = "Assets/_Data/Spatial/";
    }

}
