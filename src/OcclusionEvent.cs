/*
 * Raising copies this asset's id and the sender into occlusionOptions, and Call then hands that
 * object to each listener.
 */
using UnityEngine;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "OcclusionEvent", menuName = "poly/Events/Occlusion Event")]
    public class OcclusionEvent : GameEvent
    {
        public string id;
        public OcclusionEventOptions occlusionOptions;

        public override void Raise(Object sender)
        {
            // A null sender becomes this asset, which the base LogMessage then names.
            occlusionOptions.sender = (sender == null) ? this : sender;
            occlusionOptions.id = id;

            Execute(occlusionOptions);
        }

        public override void Call(EventListener target)
        {
            target.OnEventRaised(this, source, occlusionOptions);
        }
    }
}
