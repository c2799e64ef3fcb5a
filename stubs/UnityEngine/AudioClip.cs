// Stand-in for Unity's AudioClip (silent: a length only).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float _length;

        private AudioClip() { }

        public float length => _length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Channels, stream and sample data are not kept here, unlike Unity.
            return new AudioClip { _name = name, _length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }
}
