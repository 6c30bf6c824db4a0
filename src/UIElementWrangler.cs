/*
 * Turns selection on or off for a fixed list of UIElements in one call, through each element's
 * SetCanBeSelected.
 */
using UnityEngine;

namespace polymorphic
{
    public class UIElementWrangler : MonoBehaviour
    {
        public UIElement[] elements;

        public void SetElementsCanBeSelected(bool b)
        {
            foreach (var e in elements)
            {
                e.SetCanBeSelected(b);
            }
        }
    }
}
