/*
 * A ScriptableObject event that keeps a list of EventListener components and notifies them when
 * raised. Raise puts the sender into the shared options. Execute then logs the raise, calls Call
 * on each listener from last to first, and records the raise in the game's event tracker.
 * Subclasses override Raise and Call to send their own options object. Listeners add and remove
 * themselves through RegisterListener and UnregisterListener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "GameEvent", menuName = "poly/Events/Generic Event")]
    public class GameEvent : ScriptableObject
    {
        /// <summary>
        /// Description of what this event is:
        /// - Who raises it
        /// - Who listens to it
        /// - Any assumptions made 
        /// </summary>
        [TextArea]
        public string description;

        [SerializeField]
        protected List<EventListener> listeners = new List<EventListener>();
        /// <summary>
        /// Mirrors listeners by name; Remove drops the first matching name.
        /// </summary>
        [SerializeField]
        protected List<string> listenerNames = new List<string>();

        public ObjectDataSO source;
        public GameEventOptions options;


        readonly bool log = true;

        public void RegisterListener(EventListener l)
        {
            listeners.Add(l);
            listenerNames.Add(l.name);
        }

        public void UnregisterListener(EventListener l)
        {
            listeners.Remove(l);
            listenerNames.Remove(l.name);
        }

        public virtual void Raise(UnityEngine.Object sender)
        {
            options.sender = (sender == null) ? this : sender;
            Execute(options);
        }

        protected virtual void Execute(EventOptions _options)
        {
            if (log) { LogMessage(_options); }

            // Walking backward lets a listener unregister itself during its call without the loop
            // skipping the next listener.
            for (int i = listeners.Count - 1; i >= 0; i--)
            {
                Call(listeners[i]);
            }

            // The raise is only recorded in the tracker when a GameManager exists.
            if (GameManager.Main != null)
            {
                GameManager.Main.EventTracker.SetEventRaised(this);
            }
        }

        public virtual void Call(EventListener target)
        {
            target.OnEventRaised(this, source, options);
        }

        protected virtual void LogMessage(EventOptions _options)
        {
            Log.Info(this, $"Raised by {_options.sender.name}", Log.Source.Event);
        }

        void RaiseEvent()
        { // for the EventManager
            Raise(this);
        }
    }
}
