// Stand-in for the engine's Instantiate: the original's tree is copied with each component's
// stored fields (see Serialization); references to objects inside the copied tree point into the
// copy, references outside stay as they were, runtime listeners are not copied, and the copy
// wakes (Awake, OnEnable) once it is whole.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("Instantiate was given no object to copy.");
            }
            if (original is ScriptableObject so)
            {
                // The copy gets no Awake or OnEnable here, while Unity sends both to a
                // ScriptableObject made by Instantiate.
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>(), 0);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(source, parent, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map, 0);
                }
            }
            if (clone.activeInHierarchy)
            {
                Wake(clone);
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            var from = (RectTransform)source.transform;
            var to = (RectTransform)copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.anchoredPosition = from.anchoredPosition;
            to.sizeDelta = from.sizeDelta;
            to.AttachInternal(parent);
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component made = Engine.AddComponent(copy, c.GetType(), false);
                if (c is Behaviour b)
                {
                    ((Behaviour)made).enabledSilently = b.enabled;
                }
                map[c] = made;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, to, map);
            }
            return copy;
        }

        private static void Wake(GameObject go)
        {
            if (!go.activeSelf)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                Engine.Activate(c);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Serialization.Fields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth + 1));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object inCopy) ? inCopy : o;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || value is Delegate)
            {
                return value;
            }
            if (value is IList list && (type.IsArray || type.IsGenericType))
            {
                Type element = Serialization.ElementType(type);
                IList copy = Serialization.NewList(type, list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    object item = CopyValue(list[i], element, map, depth);
                    if (type.IsArray)
                    {
                        copy[i] = item;
                    }
                    else
                    {
                        copy.Add(item);
                    }
                }
                return copy;
            }
            if (depth > 10)
            {
                return null;
            }
            object made = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, made, map, depth);
            return made;
        }
    }
}
