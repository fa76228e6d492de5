// Stand-in for the engine's JsonUtility: an object's stored fields (see Serialization) to and from
// JSON. Enums are numbers, a missing nested [Serializable] object is written and read as a
// default one (to the engine's depth limit), an object reference is written as its instance id,
// and text that is not JSON throws.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObject(writer, obj, obj.GetType(), 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            // Any type is created here, Component subclasses included, whereas Unity's FromJson
            // throws ArgumentException for types derived from UnityEngine.Object such as
            // MonoBehaviour or ScriptableObject.
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("Not JSON: " + e.Message, e);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("The JSON text is not an object, so it fills no fields.");
                }
                ReadInto(doc.RootElement, objectToOverwrite, 0);
            }
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            if (obj == null && depth < MaxDepth)
            {
                obj = Activator.CreateInstance(type, true);
            }
            if (obj != null)
            {
                foreach (FieldInfo f in Serialization.Fields(type))
                {
                    if (depth >= MaxDepth && Serialization.IsCustom(f.FieldType))
                    {
                        continue;
                    }
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                w.WriteStringValue((string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(float))
            {
                w.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(double))
            {
                w.WriteRawValue(((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                w.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (type.IsArray || type.IsGenericType)
            {
                w.WriteStartArray();
                if (value is IList list)
                {
                    Type element = Serialization.ElementType(type);
                    foreach (object item in list)
                    {
                        WriteValue(w, item, element, depth);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                WriteObject(w, value, type, depth);
            }
        }

        private static void ReadInto(JsonElement e, object obj, int depth)
        {
            foreach (FieldInfo f in Serialization.Fields(obj.GetType()))
            {
                if (e.TryGetProperty(f.Name, out JsonElement v))
                {
                    if (TryRead(v, f.FieldType, f.GetValue(obj), depth + 1, out object value))
                    {
                        f.SetValue(obj, value);
                    }
                }
                else if (Serialization.IsCustom(f.FieldType) && f.FieldType.IsClass && f.GetValue(obj) == null && depth < MaxDepth)
                {
                    f.SetValue(obj, Activator.CreateInstance(f.FieldType, true));
                }
            }
        }

        private static bool TryRead(JsonElement v, Type type, object current, int depth, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string))
                {
                    value = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                    return v.ValueKind != JsonValueKind.Null;
                }
                if (type == typeof(bool))
                {
                    value = v.ValueKind == JsonValueKind.True;
                    return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False;
                }
                if (type.IsEnum)
                {
                    value = Enum.ToObject(type, v.GetInt64());
                    return true;
                }
                if (type.IsPrimitive)
                {
                    value = Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
                    if (type != typeof(float) && type != typeof(double))
                    {
                        value = Convert.ChangeType(v.GetDecimal(), type, CultureInfo.InvariantCulture);
                    }
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    return false;
                }
                if (type.IsArray || type.IsGenericType)
                {
                    if (v.ValueKind != JsonValueKind.Array)
                    {
                        return false;
                    }
                    Type element = Serialization.ElementType(type);
                    IList list = Serialization.NewList(type, v.GetArrayLength());
                    int i = 0;
                    foreach (JsonElement item in v.EnumerateArray())
                    {
                        TryRead(item, element, null, depth, out object itemValue);
                        if (itemValue == null && element.IsValueType)
                        {
                            itemValue = Activator.CreateInstance(element);
                        }
                        if (type.IsArray)
                        {
                            list[i++] = itemValue;
                        }
                        else
                        {
                            list.Add(itemValue);
                        }
                    }
                    value = list;
                    return true;
                }
                if (v.ValueKind != JsonValueKind.Object || depth > MaxDepth)
                {
                    return false;
                }
                object target = current ?? Activator.CreateInstance(type, true);
                ReadInto(v, target, depth);
                value = target;
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is OverflowException)
            {
                return false;
            }
        }
    }
}
