/*
 * Sends InteractionEventOptions to listeners and logs nothing when raised.
 */
using UnityEngine;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "InteractionEvent", menuName = "poly/Events/Interaction Event")]
    public class InteractionEvent : GameEvent
    {
        public InteractionEventOptions interactionOptions;

        public override void Raise(Object sender)
        {
            // The caller is dropped: the base Raise marks this asset as the sender on the base
            // options, and Call then sends interactionOptions instead.
            base.Raise(null);
        }

        public override void Call(EventListener target)
        {
            target.OnEventRaised(this, source, interactionOptions);
        }

        protected override void LogMessage(EventOptions _options)
        {
        }
    }
}
