using UnityEngine;

namespace polymorphic
{
    /// <summary>
    /// Describes an object that sends events; listeners filter on it as an event's source.
    /// </summary>
    [CreateAssetMenu(fileName = "ObjectData", menuName = "poly/Data/Object Data")]
    public class ObjectDataSO : ScriptableObject
    {
    }
}
