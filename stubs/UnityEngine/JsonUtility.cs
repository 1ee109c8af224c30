// Stand-in for Unity's JsonUtility: public and [SerializeField] fields, lists, nested [Serializable] classes, enums as numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
    public static class JsonUtility {
        public static string ToJson(object obj) {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream)) WriteObject(writer, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) {
            if (string.IsNullOrWhiteSpace(json)) return default;
            using var doc = JsonDocument.Parse(json);
            return (T)Read(doc.RootElement, typeof(T));
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type) {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            // Readonly fields pass this filter here, while Unity never serializes readonly fields.
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Supported(f.FieldType));
        }

        static bool Supported(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string)
            || t.IsArray && Supported(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Supported(t.GetGenericArguments()[0])
            || t.IsDefined(typeof(SerializableAttribute), false) && (t.IsClass || t.IsValueType) && t.Namespace != "System";

        static void WriteObject(Utf8JsonWriter w, object obj) {
            w.WriteStartObject();
            foreach (var f in SerializedFields(obj.GetType())) {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object value, Type type) {
            if (type.IsEnum) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
            switch (value) {
                case null when type == typeof(string): w.WriteStringValue(""); return;
                case null when typeof(IList).IsAssignableFrom(type): w.WriteStartArray(); w.WriteEndArray(); return;
                // A null field of a serializable class is written as a fresh default object with
                // no depth limit in this stub, while Unity stops that nesting at a depth of ten.
                case null: WriteObject(w, Activator.CreateInstance(type, true)); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case IList list: {
                    var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    w.WriteStartArray();
                    foreach (var item in list) WriteValue(w, item, element);
                    w.WriteEndArray();
                    return;
                }
            }
            if (type.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value));
            else WriteObject(w, value);
        }

        static object Read(JsonElement e, Type type) {
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : "";
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type);
            if (type.IsArray || typeof(IList).IsAssignableFrom(type)) {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(item => Read(item, element)).ToList();
                if (type.IsArray) {
                    var array = Array.CreateInstance(element, items.Count);
                    for (var i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            var obj = Activator.CreateInstance(type, true);
            foreach (var f in SerializedFields(type))
                if (e.TryGetProperty(f.Name, out var value)) f.SetValue(obj, Read(value, f.FieldType));
            return obj;
        }
    }
}
