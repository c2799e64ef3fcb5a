// Stand-in for Unity's Material and Shader (plain: property values kept; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private Shader() { }

        /// <summary>
        /// Always returns a new shader, even for an unknown name; Unity returns null in that case.
        /// </summary>
        public static Shader Find(string name) => new Shader { _name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;
    }
}
