// Stand-in for Unity's GameObject: name, tag, components, hierarchy and activation, with the
// engine's lifecycle messages sent as Unity sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            sceneData = SceneManager.NewObjectScene();
            sceneData?.roots.Add(this);
            foreach (var type in componentTypes.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = SelfAndDescendants().Select(g => (g, g.activeInHierarchy)).ToList();
            active = value;
            foreach (var (g, was) in before)
            {
                bool now = g.activeInHierarchy;
                if (!was && now) foreach (var c in g.components.ToList()) Engine.Activated(c);
                if (was && !now) foreach (var c in g.components.ToList()) Engine.Deactivated(c);
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.SelfAndDescendants())
                    yield return g;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
        public T GetComponent<T>() => components.Where(c => c).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => c).OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>Depth first; like Unity, only active objects unless includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).FirstOrDefault();

        /// <summary>An active object by name, or by a path "A/B/C" from a root object.</summary>
        public static GameObject Find(string name)
        {
            if (!name.Contains('/'))
                return SceneManager.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            var parts = name.Trim('/').Split('/');
            foreach (var root in SceneManager.AllRoots().Where(g => g.name == parts[0]))
            {
                var t = root.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                    t = t.children.FirstOrDefault(c => c.gameObject.name == parts[i]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException; tags here are not checked against any list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            SceneManager.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (var c in components.ToList())
            {
                if (wasActive) Engine.Deactivated(c);
                Engine.Destroyed(c);
            }
            destroyed = true;
            transform.SetParent(null);
            sceneData?.roots.Remove(this);
        }
    }
}
