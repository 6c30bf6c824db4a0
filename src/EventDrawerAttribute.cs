using UnityEngine;

namespace polymorphic
{
    /// <summary>
    /// Marks a GameEvent field with the event type its inspector drawer offers.
    /// </summary>
    public class EventDrawerAttribute : PropertyAttribute
    {
        public readonly GameEventType type;

        public EventDrawerAttribute(GameEventType _type)
        {
            type = _type;
        }
    }
}
