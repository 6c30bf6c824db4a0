/*
 * Names the kinds of interactable object data, from Generic through Viewable.
 */
using UnityEngine;

namespace polymorphic
{
    public enum InteractableDataObjectType
    {
        Generic, Collectible, Equippable, Inspectable, Interactable, Placeable, Puzzle, Viewable
    }
}
