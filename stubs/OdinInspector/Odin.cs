// Stand-in for Odin Inspector (Sirenix.OdinInspector): the serialized base classes, which Odin uses
// to save dictionaries, and an inspector attribute.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    public class SerializedScriptableObject : ScriptableObject
    {
    }

    public sealed class ListDrawerSettingsAttribute : Attribute
    {
        public bool HideAddButton, HideRemoveButton;
    }
}
