// Stand-in for Unity's Resources (a table from path to asset that the host or a test fills; blank placeholders otherwise).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _table = new Dictionary<string, Object>();
        private static readonly Dictionary<(string, Type), Object> _placeholders = new Dictionary<(string, Type), Object>();

        // Stand-in hook: puts an asset at a path. A GameObject (or a component's object) becomes a prefab asset:
        // it gets no messages and is in no scene.
        public static void Register(string path, Object asset)
        {
            _table[path] = asset;
            GameObject go = asset as GameObject ?? (asset as Component)?._gameObject;
            if (go is not null) go.Root().SetAsset();
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (_table.TryGetValue(path, out Object asset) && asset) return Match(asset, systemTypeInstance);
            if (_placeholders.TryGetValue((path, systemTypeInstance), out Object made) && made) return made;
            made = Placeholder(path, systemTypeInstance);
            if (made is not null) _placeholders[(path, systemTypeInstance)] = made;
            return made;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load(path, typeof(T)));



        private static Object Match(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset)) return asset;
            GameObject go = asset as GameObject ?? (asset as Component)?._gameObject;
            if (go is null) return null;
            if (type == typeof(GameObject)) return go;
            return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        // A blank asset for a path not in the table.
        private static Object Placeholder(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
            {
                GameObject go = new GameObject(name);
                go.SetAsset();
                return type == typeof(GameObject) ? go : go.AddComponent(type);
            }
            if (type == typeof(Sprite)) { Sprite s = Sprite.Create(new Texture2D(0, 0), new Rect(0, 0, 0, 0), new Vector2(0.5f, 0.5f)); s.name = name; return s; }
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(0, 0) { name = name };
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 0, 1, 44100, false);
            return null;
        }

        internal static void Clear()
        {
            _table.Clear();
            _placeholders.Clear();
        }
    }
}
