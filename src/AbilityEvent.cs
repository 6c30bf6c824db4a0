/*
 * A GameEvent asset that sends an AbilityEventOptions payload. Raise stamps the sender into that
 * payload and runs the shared Execute, and Call hands the same object to each listener.
 */
using UnityEngine;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "AbilityEvent", menuName = "poly/Events/Ability Event")]
    public class AbilityEvent : GameEvent
    {
        public AbilityEventOptions abilityOptions;

        public override void Raise(Object sender)
        {
            if (listeners == null) { Debug.LogWarning($"{this} ERR: No listeners registered"); return; }

            // A null sender is replaced by this asset, so the base LogMessage can print a name.
            abilityOptions.sender = (sender == null) ? this : sender;
            Execute(abilityOptions);
        }

        public override void Call(EventListener target)
        {
            target.OnEventRaised(this, source, abilityOptions);
        }
    }
}
