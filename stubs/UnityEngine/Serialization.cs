// Stand-in for the engine's serialization rules, shared by JsonUtility and Instantiate: the
// stored fields of a type are its instance fields that are public or marked [SerializeField],
// not [NonSerialized], not readonly, of a type the engine stores (never properties).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Fields lists a type's stored fields with inherited ones first, walking the base chain down
    /// from the class just under object or the engine's Object, and caches the array per type;
    /// IsStored accepts one-dimensional arrays and List&lt;T&gt; of stored element types, but no
    /// nested ones.
    /// </summary>
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] found))
            {
                return found;
            }
            var list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    if (IsStored(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            return cache[type] = list.ToArray();
        }

        public static bool IsStored(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsStoredElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsStoredElement(t.GetGenericArguments()[0]);
            }
            return IsCustom(t);
        }

        private static bool IsStoredElement(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsStored(t);
        }

        /// <summary>A [Serializable] class or struct of the project's or the engine's.</summary>
        public static bool IsCustom(Type t)
        {
            return (t.IsClass || t.IsValueType && !t.IsPrimitive && !t.IsEnum) && !t.IsAbstract && !t.IsInterface
                && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
        }

        public static IList NewList(Type listType, int count)
        {
            return listType.IsArray
                ? Array.CreateInstance(listType.GetElementType(), count)
                : (IList)Activator.CreateInstance(listType);
        }

        public static Type ElementType(Type listType)
        {
            return listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
        }
    }
}
