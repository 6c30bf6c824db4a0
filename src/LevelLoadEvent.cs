/*
 * A level-load event that sends LevelLoadOptions with a scene set. The one-argument Raise uses the
 * sceneSet chosen in the inspector, and the two-argument Raise lets the caller pick one.
 */
using System;
using UnityEngine;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "LevelLoadEvent", menuName = "poly/Events/Level Load Event")]
    public class LevelLoadEvent : GameEvent
    {
        [SerializeField]
        LevelDataObject sceneSet;

        public LevelLoadOptions levelLoadOptions;

        public override void Raise(UnityEngine.Object sender)
        {
            Raise(sender, sceneSet);
        }

        public void Raise(UnityEngine.Object sender, LevelDataObject _sceneSet)
        {
            levelLoadOptions.sender = (sender == null) ? this : sender;
            // Only sender and sceneSet change here; target keeps its previous value.
            levelLoadOptions.sceneSet = _sceneSet;
            Execute(levelLoadOptions);
        }

        public override void Call(EventListener target)
        {
            target.OnEventRaised(this, source, levelLoadOptions);
        }
    }
}
