// Stand-in for Unity's ParticleSystem (plain: playing or not; nothing is emitted).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool _playing;

        public bool isPlaying => _playing;

        public void Play() => _playing = true;
        public void Stop() => _playing = false;
    }
}
