using UnityEngine;

namespace polymorphic
{
    public class StartEventSender : EventSender
    {
        /// <summary>
        /// Sends in Start, once every object of the scene has registered its listeners in OnEnable.
        /// </summary>
        private void Start()
        {
            SendEvent();
        }
    }
}
