// Stand-in only: the copy that Unity's Instantiate makes (serialized fields, references remapped into the copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>
        /// Here nesting of plain serializable objects stops at 7 levels and deeper values become
        /// null; Unity's serializer allows a depth of 10.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?._gameObject;
            if (source is null)
            {
                // This is a shallow copy, so lists, arrays and nested serializable objects stay
                // shared with the original; Unity's Instantiate gives the copy its own serialized
                // data.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy._name = original._name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, map);
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is not Component) continue;
                CopyFields(pair.Key, pair.Value, map, 0);
                FillNullSerialized(pair.Value);
            }
            root._name = source._name + "(Clone)";

            // Place the copy: under parent with its local values, or where the original is.
            Transform t = root._transform, st = source._transform;
            if (parent is not null && !parent._destroyed)
            {
                t._parent = parent;
                parent._children.Add(t);
                root.SetKept(parent._gameObject._kept);
                if (parent._gameObject._asset) root.SetAsset();
                if (worldPositionStays && !position.HasValue) SetWorld(t, st.position, st.rotation, st.lossyScale);
            }
            else SetWorld(t, st.position, st.rotation, st.lossyScale);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation ?? Quaternion.identity;
            }

            if (root.Running) EngineLoop.ActivationChanged(root, true);
            return original is Component ? (Object)map[original] : root;
        }

        private static void SetWorld(Transform t, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            t.position = position;
            t.rotation = rotation;
            Vector3 ps = t._parent is null ? Vector3.one : t._parent.lossyScale;
            t.m_LocalScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
        }

        // New objects and components for the hierarchy, no messages sent.
        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            Transform t = source._transform is RectTransform ? new RectTransform() : new Transform();
            GameObject copy = new GameObject(source._name, true, t);
            copy._activeSelf = source._activeSelf;
            copy.tag = source.tag;
            map[source] = copy;
            map[source._transform] = t;
            foreach (Component c in source._components.ToArray())
                if (c is not Transform && !c._destroyed) map[c] = copy.CreateComponent(c.GetType());
            foreach (Transform child in source._transform._children.ToArray())
            {
                GameObject childCopy = CopyTree(child._gameObject, map);
                childCopy._transform._parent = t;
                t._children.Add(childCopy._transform);
            }
            return copy;
        }

        // Unity's serialized fields: public or [SerializeField], not static, readonly or [NonSerialized].
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out FieldInfo[] found)) return found;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t is not null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() is null) continue;
                    if (!IsSerializable(f.FieldType, true)) continue;
                    list.Add(f);
                }
            }
            return _fields[type] = list.ToArray();
        }

        private static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            // Every struct counts as serializable here; Unity serializes only its built-in structs
            // and those marked [Serializable].
            if (t.IsValueType) return true;
            if (t.IsInterface || t.IsAbstract || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v is null) return null;
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = v.GetType();
            // Structs are copied whole, so an Object reference inside a struct keeps pointing at
            // the original; Unity remaps references inside serialized structs to the copy as well.
            if (t.IsValueType || v is string) return v;
            if (v is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (v is UnityEventBase ev) return ev.CopyFor(map);
            if (depth >= MaxDepth) return null;
            object obj = New(t);
            CopyFields(v, obj, map, depth + 1);
            return obj;
        }

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is not null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);

        // As Unity's serializer leaves them: no null string, array, list or [Serializable] class in a serialized field.
        internal static void FillNullSerialized(object target, int depth = 0)
        {
            if (depth >= MaxDepth) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
                object v = f.GetValue(target);
                if (v is null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else v = New(t);
                    f.SetValue(target, v);
                }
                if (v is not string && v is not IList && v is not UnityEventBase) FillNullSerialized(v, depth + 1);
            }
        }
    }
}
