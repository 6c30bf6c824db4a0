using UnityEngine;

namespace polymorphic
{
    public class StartEventSender : EventSender
    {
        /// <summary>
        /// Sends in Awake, before other objects' OnEnable may have registered listeners.
        /// </summary>
        private void Awake()
        {
            SendEvent();
        }
    }
}
