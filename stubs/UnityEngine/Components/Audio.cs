// Stand-in for Unity: AudioSource. There is no audio output; it keeps its clip and volume, and Play
// marks it playing.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] float m_Volume = 1f;

        public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }
}

// PauseScreen imports UnityEngine.Audio but uses nothing from it; the namespace needs a type to exist.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        AudioMixer() { }
    }
}
