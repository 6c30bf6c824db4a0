/*
 * Payloads handed to listeners on each raise: EventOptions holds the sender, and each subclass
 * adds the fields one kind of event carries. The event assets keep one instance as a serialized
 * field and overwrite its fields on each raise rather than building a new one, so a receiver that
 * keeps the object sees the values of later raises.
 */
using System;
using UnityEngine;

namespace polymorphic
{
    [Serializable]
    public class EventOptions
    {
        /// <summary>
        /// Set by the event assets' Raise methods; most of them put the event asset itself here
        /// when given a null sender.
        /// </summary>
        public UnityEngine.Object sender;
    }

    [Serializable]
    public class GameEventOptions : EventOptions
    {
        public GameEventOptions(UnityEngine.Object _sender)
        {
            sender = _sender;
        }
    }

    [Serializable]
    public class LevelLoadOptions : EventOptions
    {
        /// <summary>
        /// LevelLoadEvent.Raise replaces sceneSet and sender but never target, which keeps its
        /// inspector value.
        /// </summary>
        public string target;
        public LevelDataObject sceneSet;

        public LevelLoadOptions(UnityEngine.Object _sender, string _target, LevelDataObject _sceneSet)
        {
            sender = _sender;
            target = _target;
            sceneSet = _sceneSet;
        }
    }

    [Serializable]
    public class PuzzleEventOptions : EventOptions
    {
        public string target;

        /// <summary>
        /// PuzzleEvent.Raise(sender) passes null for target.
        /// </summary>
        public PuzzleEventOptions(UnityEngine.Object _sender, string _target)
        {
            sender = _sender;
            target = _target;
        }
    }

    /// <summary>
    /// Adds no fields. InteractionEvent sends it without ever setting its sender.
    /// </summary>
    [Serializable]
    public class InteractionEventOptions : EventOptions
    {
    }

    [Serializable]
    public class AbilityEventOptions : EventOptions
    {
        /// <summary>
        /// AbilityEvent doesn't change this on raise, so listeners get the id set in the inspector
        /// or by the constructor.
        /// </summary>
        public int id;

        public AbilityEventOptions(UnityEngine.Object _sender, int _id)
        {
            sender = _sender;
            id = _id;
        }
    }

    [Serializable]
    public class UIEventOptions : EventOptions
    {
        public string message;
        public Sprite icon;
        public Texture image;

        public UIEventOptions(UnityEngine.Object _sender, string _message, Sprite _icon, Texture2D _image)
        {
            sender = _sender;
            message = _message;
            icon = _icon;
            image = _image;
        }
    }
    [Serializable]
    public class OcclusionEventOptions : EventOptions
    {
        /// <summary>
        /// OcclusionEvent.Raise copies its own id here on each raise.
        /// </summary>
        public string id;

        public OcclusionEventOptions(UnityEngine.Object _sender, string _id)
        {
            sender = _sender;
            id = _id;
        }
    }

    [Serializable]
    public class GameStateEventOptions : EventOptions
    {
        /// <summary>
        /// GameStateEvent copies its targetState here before it executes.
        /// </summary>
        public GameState targetState;

        public GameStateEventOptions(UnityEngine.Object _sender, GameState _targetState)
        {
            sender = _sender;
            targetState = _targetState;
        }
    }
}
