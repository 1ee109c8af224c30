// Stand-in for Unity's Instantiate: copies a hierarchy and its serialized fields, pointing references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    static class Cloner {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent) {
            if (original is GameObject || original is Component) {
                var source = (original as GameObject) ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                var root = Engine.Build(() => {
                    var copy = CopyObjects(source, map);
                    foreach (var pair in map.ToList()) if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map, 0);
                    if (parent != null) copy.transform.SetParent(parent, false);
                    copy.name = source.name + "(Clone)";
                    return copy;
                }, go => go);
                return original is GameObject ? root : map[original];
            }
            var clone = (Object)typeof(object).GetMethod("MemberwiseClone", Fields).Invoke(original, null);
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map) {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.SetActive(source.activeSelf);
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            for (var t = source.transform.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(Fields).Where(f => f.FieldType.IsValueType)) f.SetValue(copy.transform, f.GetValue(source.transform));
            foreach (var c in source.components.Skip(1).Where(c => !c.destroyed)) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform) CopyObjects(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth) {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
                foreach (var f in t.GetFields(Fields)) {
                    if (f.IsNotSerialized || f.IsInitOnly && f.FieldType.IsValueType) continue;
                    var stubField = t.Assembly == typeof(Cloner).Assembly && t != typeof(Behaviour);
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField)) || stubField)) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
                }
            }
        }

        static bool Serializable(Type type) =>
            type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
            || type.IsArray && Serializable(type.GetElementType())
            || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Serializable(type.GetGenericArguments()[0])
            || type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type);

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth) {
            switch (value) {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case string _: return value;
                case ValueType _: return value;
                case Array a: {
                    var copyArray = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) copyArray.SetValue(CopyValue(a.GetValue(i), a.GetType().GetElementType(), map, depth), i);
                    return copyArray;
                }
                case IList list: {
                    var copyList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copyList.Add(CopyValue(item, item?.GetType(), map, depth));
                    return copyList;
                }
            }
            if (depth > 10) return null;
            var valueType = value.GetType();
            var made = valueType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(valueType, true) : RuntimeHelpers.GetUninitializedObject(valueType);
            CopyFields(value, made, valueType, map, depth + 1);
            return made;
        }
    }
}
