// Stand-in for Unity's JsonUtility: public fields and [SerializeField] private fields, nested [Serializable]
// classes/structs, arrays and List<T>, enums as ints; engine object references are left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            object o = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, o);
            return (T)o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            ReadInto(doc.RootElement, objectToOverwrite);
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (var c = t; c != null && c != typeof(object) && !(c.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(c)); c = c.BaseType)
                chain.Insert(0, c);
            foreach (var c in chain)
                foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType))
                        yield return f;
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
            var e = Element(t);
            if (e != null) return Element(e) == null && Serializable(e);
            return !typeof(Object).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void WriteObject(Utf8JsonWriter w, object o)
        {
            w.WriteStartObject();
            foreach (var f in Fields(o.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(o));
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v));
            else if (Element(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IList)v) WriteValue(w, e, item);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Activator.CreateInstance(t, true));
        }

        static void ReadInto(JsonElement e, object o)
        {
            foreach (var f in Fields(o.GetType()))
                if (e.TryGetProperty(f.Name, out var p))
                    f.SetValue(o, ReadValue(p, f.FieldType, f.GetValue(o)));
        }

        static object ReadValue(JsonElement p, Type t, object current)
        {
            if (t == typeof(string)) return p.ValueKind == JsonValueKind.String ? p.GetString() : current;
            if (t == typeof(bool)) return p.GetBoolean();
            if (t == typeof(float)) return p.GetSingle();
            if (t == typeof(double)) return p.GetDouble();
            if (t.IsEnum) return Enum.ToObject(t, p.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(p.GetDecimal(), t);
            if (Element(t) is Type e)
            {
                IList list = t.IsArray ? Array.CreateInstance(e, p.GetArrayLength()) : (IList)Activator.CreateInstance(t);
                int i = 0;
                foreach (var item in p.EnumerateArray())
                {
                    var v = ReadValue(item, e, e.IsValueType ? Activator.CreateInstance(e) : null);
                    if (t.IsArray) list[i++] = v; else list.Add(v);
                }
                return list;
            }
            var o = current ?? Activator.CreateInstance(t, true);
            ReadInto(p, o);
            return o;
        }
    }
}
