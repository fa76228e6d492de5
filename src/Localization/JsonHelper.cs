using System;
using UnityEngine;

namespace Ixlavio.Variables
{
    /// <summary>
    /// Reads a top-level JSON array with JsonUtility, which only reads objects: the array is
    /// wrapped as {"Items": [...]} and read into a wrapper.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Wraps a JSON array as {"Items": [...]}. Text that is already an object is returned as
        /// it is, so fixing twice does no harm.
        /// </summary>
        public static string FixJson(string jsonArray)
        {
            string json = Clean(jsonArray);
            if (json.Length == 0) return "{\"Items\":[]}";
            if (json.StartsWith("[")) return "{\"Items\":" + json + "}";
            return json;
        }

        /// <summary>
        /// The items of a JSON array, given wrapped by FixJson or as the bare array. Invalid JSON
        /// throws, as JsonUtility does.
        /// </summary>
        public static T[] FromJson<T>(string json)
        {
            string wrapped = FixJson(json);
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(wrapped);
            return wrapper != null && wrapper.Items != null ? wrapper.Items : new T[0];
        }

        static string Clean(string json)
        {
            // Files saved with a byte order mark start with U+FEFF.
            return json == null ? string.Empty : json.Trim().TrimStart('\uFEFF').Trim();
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }
}
