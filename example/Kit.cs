// Helpers for building scenes in code: what a scene file holds, set by field name.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;

namespace Example
{
    public static class Kit
    {
        /// <summary>
        /// DeclaredOnly restricts each lookup to one type. The loop in Field therefore visits every
        /// class level itself, which lets private fields of base classes be found.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Walks from the runtime type up through its base types and returns the first field with
        /// the given name. A derived field therefore hides a same-named base field. If no level has
        /// the field, it throws MissingFieldException naming the starting type.
        /// </summary>
        public static FieldInfo Field(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetField(name, Fields) is FieldInfo f) return f;
            throw new MissingFieldException(type.Name, name);
        }

        /// <summary>Sets a serialized field, as a scene file would; an enum may be given by name.</summary>
        public static T Set<T>(T target, string name, object value)
        {
            var field = Field(target.GetType(), name);
            // A string aimed at an enum field is parsed by name, so ("targetType", "Button")
            // stores the enum member Button. An unknown name makes Enum.Parse throw.
            field.SetValue(target, value is string s && field.FieldType.IsEnum ? Enum.Parse(field.FieldType, s) : value);
            return target;
        }

        /// <summary>
        /// Applies the pairs in the order given. If a name repeats, the later value wins.
        /// </summary>
        public static T Set<T>(T target, params (string name, object value)[] values)
        {
            foreach (var (name, value) in values) Set(target, name, value);
            return target;
        }

        /// <summary>
        /// GetValue returns the stored reference for reference-typed fields, so callers that add to
        /// a returned list or dictionary change the object itself.
        /// </summary>
        public static object Get(object target, string name) => Field(target.GetType(), name).GetValue(target);

        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            // With no parent the object stays at the scene root.
            if (parent != null) go.transform.SetParent(parent);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(GameObject go, params (string name, object value)[] values) where T : Component =>
            Set(go.AddComponent<T>(), values);

        public static TextMeshProUGUI Text(string name, Transform parent, string text, bool active = true)
        {
            var tmp = Obj(name, parent, active).AddComponent<TextMeshProUGUI>();
            tmp.text = text;
            return tmp;
        }

        public static CanvasGroup Group(GameObject go, float alpha)
        {
            var group = go.AddComponent<CanvasGroup>();
            group.alpha = alpha;
            return group;
        }

        /// <summary>
        /// Creates the ScriptableObject, names it, then sets the given fields. Missing field names
        /// throw as in Set.
        /// </summary>
        public static T Asset<T>(string name, params (string name, object value)[] values) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return Set(asset, values);
        }
    }
}
