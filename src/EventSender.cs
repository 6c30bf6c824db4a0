/*
 * When SendEvent is called, raises each event in gameEvents in list order, with this component's
 * GameObject as the sender.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace polymorphic
{
    public class EventSender : MonoBehaviour
    {
        public List<GameEvent> gameEvents = new List<GameEvent>();

        public virtual void SendEvent()
        {
            foreach (var evnt in gameEvents)
            {
                evnt.Raise(this.gameObject);
            }
        }
    }

}
