// Stand-in for Unity's serializer as its loader fills objects: serialized fields of serializable
// types never stay null (strings become "", lists and arrays empty, UnityEvents and [Serializable]
// classes are created, even without a parameterless constructor).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Fill(object target, int depth = 0)
        {
            // Nesting stops once depth passes 7, whereas Unity's serializer goes down to a nesting
            // limit of 10 levels.
            if (depth > 7) return;
            for (var t = target.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (var field in t.GetFields(Fields))
                {
                    if (!IsSerialized(field)) continue;
                    var value = field.GetValue(target);
                    if (value == null)
                    {
                        value = Create(field.FieldType);
                        if (value == null) continue;
                        field.SetValue(target, value);
                    }
                    if (FillInside(value, depth)) field.SetValue(target, value);
                }
            }
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        /// <summary>Fills a nested serializable value; true when it is a boxed struct to write back.</summary>
        static bool FillInside(object value, int depth)
        {
            var type = value.GetType();
            if (value is Object || value is string || type.IsPrimitive || type.IsEnum) return false;
            if (value is IList list && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i] ?? Create(element);
                    if (item == null) continue;
                    FillInside(item, depth + 1);
                    list[i] = item;
                }
                return false;
            }
            if (!IsCustomSerializable(type)) return false;
            Fill(value, depth + 1);
            return type.IsValueType;
        }

        static bool IsCustomSerializable(Type type) =>
            type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type)
            && type.Assembly != typeof(Object).Assembly && !type.IsGenericTypeDefinition;

        static object Create(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract) return Activator.CreateInstance(type);
            if (!IsCustomSerializable(type) || type.IsValueType) return null;
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is ConstructorInfo ctor
                ? ctor.Invoke(null)
                : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
