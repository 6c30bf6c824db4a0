/*
 * Serializable UnityEvent subclasses, so handlers can be assigned in the inspector; EventReceiver
 * passes the event, source and options.
 */
using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;
using System;

namespace polymorphic
{
    [Serializable]
    public class EventReceiver : UnityEvent<GameEvent, ObjectDataSO, EventOptions> { }

    [Serializable]
    public class EventStep : UnityEvent { }
}
