/*
 * Logs the name of the object a pointer click's press raycast hit and stores it in an inspector
 * field, unless debugClicks is off.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace polymorphic
{
    public class UIClickDebugger : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private bool debugClicks = true;
        [SerializeField] private GameObject lastClickedObject;

        private UnityEngine.UI.GraphicRaycaster r;

        public void OnPointerClick(PointerEventData data)
        {            
            if (!debugClicks)
            {
                return;
            }

            Log.Info(this, "Clicked " + data.pointerPressRaycast.gameObject.name, Log.Source.UI);
            // Stored even when Log.Info prints nothing, because logging and storing do not depend
            // on each other.
            lastClickedObject = data.pointerPressRaycast.gameObject;
        }
    }
}
