/*
 * A puzzle event whose options carry a target string. The one-argument Raise sends null as the
 * target, and Raise(sender, target) lets the caller name one.
 */
using UnityEngine;

namespace polymorphic
{
    [CreateAssetMenu(fileName = "PuzzleEvent", menuName = "poly/Events/Puzzle Event")]
    public class PuzzleEvent : GameEvent
    {
        public PuzzleEventOptions puzzleOptions;

        public override void Raise(Object sender)
        {
            Raise(sender, null);
        }

        public void Raise(Object sender, string _target)
        {
            // A null sender is replaced by this asset.
            puzzleOptions.sender = (sender == null) ? this : sender;
            puzzleOptions.target = _target;
            Execute(puzzleOptions);
        }

        public override void Call(EventListener target)
        {
            target.OnEventRaised(this, source, puzzleOptions);
        }
    }
}
