// Stand-in for Unity's Object (plain: a destroyed object equals null and is false).
using System;

namespace UnityEngine
{
    public class Object
    {
        internal string _name = "";
        internal bool _destroyed;

        /// <summary>
        /// In this stub the name of a destroyed object can still be read and set; Unity throws for
        /// it.
        /// </summary>
        public string name
        {
            get { Component c = this as Component; return c is not null && c._gameObject is not null ? c._gameObject._name : _name; }
            set { Component c = this as Component; if (c is not null && c._gameObject is not null) c._gameObject._name = value; else _name = value; }
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x._destroyed;
            bool yNull = y is null || y._destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => exists is not null && !exists._destroyed;

        public override bool Equals(object other)
        {
            if (other is not null && other is not Object) return false;
            return this == (Object)other;
        }

        /// <summary>
        /// The hash is the runtime identity hash, where Unity returns the instance id.
        /// </summary>
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";


        // Instantiate: see Cloner for the copy rules.
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);

        // Takes effect at the end of the frame (after t seconds when given).
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!obj) return;
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!obj) return;
            GameObject go = obj as GameObject ?? (obj as Component)?._gameObject;
            if (go is not null && go._asset && !allowDestroyingAssets)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            EngineLoop.DestroyNow(obj);
        }

        // Keeps the object's root through scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?._gameObject;
            if (!go) return;
            if (go._transform._parent is not null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.SetKept(true);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.FindAll(type)) return o;
            return null;
        }
    }
}
