// Stand-in for Unity's UnityEngine.Object: names, destruction and Unity's null semantics
// (a destroyed object compares equal to null and tests false).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName ?? "";
        internal virtual void SetName(string value) => objectName = value;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aLive = a, bLive = b;
            if (!aLive || !bLive) return !aLive && !bLive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>Destroys the object at the end of the current frame, as Unity does.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) Engine.QueueDestroy(obj);
        }

        public static T FindAnyObjectByType<T>() where T : Object =>
            Engine.LiveComponents().OfType<T>().FirstOrDefault(c => (c as Component).gameObject.activeInHierarchy);

        internal virtual void DestroyNow() => destroyed = true;
    }

    /// <summary>Stand-in for Unity's Resources: finds loaded objects, assets included.</summary>
    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Engine.assets.Where(a => a).OfType<T>().Concat(Engine.LiveComponents().OfType<T>()).ToArray();
    }
}
