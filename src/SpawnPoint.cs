/*
 * Stores a position and rotation that Unity can serialize; both can be read but not changed after
 * construction.
 */
using UnityEngine;

namespace polymorphic
{
    [System.Serializable]
    public class SpawnPoint
    {
        /// <summary>
        /// Private fields with SerializeField, so Unity saves them while code only reads them
        /// through the properties.
        /// </summary>
        [SerializeField] private Vector3 position;
        [SerializeField] private Quaternion rotation;

        public SpawnPoint(Vector3 _position, Quaternion _rotation)
        {
            position = _position;
            rotation = _rotation;
        }

        public Vector3 Position => position;
        public Quaternion Rotation => rotation;
    }
}
