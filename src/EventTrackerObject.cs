/*
 * A ScriptableObject asset holding an int for each GameEvent; Unity's own serializer doesn't save
 * dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "EventTrackerDatabase", menuName = "poly/Databases/EventTrackerDatabase")]
    public class EventTrackerObject : ScriptableObject
    {
        public Dictionary<GameEvent, int> firedEventDatabase = new Dictionary<GameEvent, int>();
    }
}
