// Stand-in for Unity's GameObject (plain: components, hierarchy and activation; nothing renders).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _asset;   // held by the Resources table: no messages, not in a scene
        internal bool _kept;    // DontDestroyOnLoad
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool register, Transform transform = null)
        {
            _name = name;
            _transform = transform ?? new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (register) EngineLoop.Register(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && _activeSelf && (_transform._parent is null || _transform._parent._gameObject.activeInHierarchy);

        public string tag
        {
            get => _tag;
            // Any string is accepted as a tag here. Unity reports an error for a tag that is not
            // defined in its tag manager.
            set => _tag = value;
        }


        // Running: active in the hierarchy and not an asset, so it gets messages.
        internal bool Running => !_asset && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            bool was = Running;
            _activeSelf = value;
            bool now = Running;
            if (was != now) EngineLoop.ActivationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return _transform;
            if (componentType == typeof(RectTransform))
            {
                if (_transform is RectTransform existing) return existing;
                return ReplaceTransform();
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException("AddComponent: cannot add " + componentType.Name);
            foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                    if (t is not null && GetComponent(t) == null) AddComponent(t);
            }
            Component c = CreateComponent(componentType);
            Cloner.FillNullSerialized(c);
            if (Running) EngineLoop.Wake(c);
            return c;
        }

        // A new component on this object with no messages sent.
        internal Component CreateComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        // Unity swaps the Transform for a RectTransform when one is added.
        private RectTransform ReplaceTransform()
        {
            Transform old = _transform;
            RectTransform rt = new RectTransform();
            rt._gameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt._parent = old._parent;
            rt._children.AddRange(old._children);
            foreach (Transform child in rt._children) child._parent = rt;
            if (old._parent is not null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            _components[0] = rt;
            _transform = rt;
            old._destroyed = true;
            return rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go._components)
                if (!c._destroyed && c is T t) list.Add(t);
            foreach (Transform child in go._transform._children.ToArray())
                CollectInChildren(child._gameObject, includeInactive, list);
        }

        // Calls the method named methodName on every MonoBehaviour of this object (none if inactive).
        public void SendMessage(string methodName, object value = null)
        {
            if (!Running) return;
            // Nothing is logged when no MonoBehaviour has a matching method. By default, Unity's
            // SendMessage reports an error for a message that has no receiver.
            foreach (Component c in _components.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) EngineLoop.Deliver(mb, methodName, value);
        }

        // Active objects only; "a/b" finds by path from a root.
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in EngineLoop.SceneObjects())
                {
                    if (go._transform._parent is not null || go._name != rootName || !go.activeInHierarchy) continue;
                    if (slash < 0) return go;
                    Transform t = go._transform.Find(path.Substring(slash + 1));
                    if (t && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.SceneObjects())
                if (go._name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal GameObject Root()
        {
            Transform t = _transform;
            while (t._parent is not null) t = t._parent;
            return t._gameObject;
        }

        internal void SetKept(bool kept)
        {
            _kept = kept;
            foreach (Transform child in _transform._children) child._gameObject.SetKept(kept);
        }

        internal void SetAsset()
        {
            _asset = true;
            _kept = false;
            foreach (Component c in _components)
                if (c is MonoBehaviour mb) EngineLoop.StopCoroutinesOf(mb);
            foreach (Transform child in _transform._children) child._gameObject.SetAsset();
        }
    }
}
