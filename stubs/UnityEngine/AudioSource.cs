// Stand-in for Unity's AudioSource (silent: plays on the simulated clock for the clip's length).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        private bool _playing;
        private double _start, _oneShotEnd = -1;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        // True until the clip's length has passed on the clock (forever when looping), or while a one-shot lasts.
        public bool isPlaying => (_playing && m_Clip && (m_Loop || Time._time - _start < m_Clip.length)) || Time._time < _oneShotEnd;

        public void Play()
        {
            _playing = m_Clip;
            _start = Time._time;
        }

        public void Stop()
        {
            _playing = false;
            _oneShotEnd = -1;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip) _oneShotEnd = System.Math.Max(_oneShotEnd, Time._time + clip.length);
        }
    }
}
