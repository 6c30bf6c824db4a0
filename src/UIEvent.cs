/*
 * A UI event that carries a message, an icon and an image to listeners. The one-argument Raise
 * clears all three to null, and the four-argument Raise sets them from the caller.
 */
using UnityEngine;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "UIEvent", menuName = "poly/Events/UI Event")]
    public class UIEvent : GameEvent
    {
        public UIEventOptions uiOptions;

        public override void Raise(Object sender)
        {
            Raise(sender, null, null, null);
        }

        public void Raise(Object sender, string message, Sprite icon, Texture2D image)
        {
            // Each raise overwrites all four fields, so nothing carries over from a previous
            // raise.
            uiOptions.sender = (sender == null) ? this : sender;
            uiOptions.message = message;
            uiOptions.icon = icon;
            uiOptions.image = image;

            Execute(uiOptions);
        }

        public override void Call(EventListener target)
        {
            // plug our data options into the sent options
            target.OnEventRaised(this, source, uiOptions);
        }
    }
}
