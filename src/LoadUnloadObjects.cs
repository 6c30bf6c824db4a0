/*
 * Switches two inspector-filled arrays of game objects on and off: one array is activated, the
 * other deactivated. The combined call activates before it deactivates, so an object listed in
 * both arrays ends up inactive.
 */
using UnityEngine;

namespace polymorphic
{
    public class LoadUnloadObjects : MonoBehaviour
    {
        public GameObject[] objectsToLoad;
        public GameObject[] objectsToUnload;

        public void LoadObjects()
        {
            foreach (GameObject @object in objectsToLoad)
            {
                @object.SetActive(true);
            }
        }

        public void UnloadObjects()
        {
            foreach (GameObject @object in objectsToUnload)
            {
                @object.SetActive(false);
            }
        }

        public void LoadAndUnloadObjects()
        {
            LoadObjects();
            UnloadObjects();
        }
    }
}
