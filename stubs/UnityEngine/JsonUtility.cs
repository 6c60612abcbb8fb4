// Stand-in for Unity's JsonUtility (FromJsonOverwrite, what Resources.Load uses): public fields and [SerializeField] private fields, nested [Serializable]
// classes/structs, arrays and List<T>, enums as ints; engine object references are left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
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
