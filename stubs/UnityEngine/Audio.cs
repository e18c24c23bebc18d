// Stand-in for Unity's audio (UnityEngine): AudioClip, AudioSource. Nothing is heard: a source plays between
// Play and Stop, and a clip that does not loop ends after its length.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioSource : AudioBehaviour, ITicked
    {
        float mTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        // Without a clip nothing plays.
        public void Play()
        {
            isPlaying = clip != null;
            mTime = 0f;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        void ITicked.Tick(float deltaTime)
        {
            if (!isPlaying || loop) return;
            mTime += deltaTime;
            if (mTime >= clip.length) isPlaying = false;
        }
    }
}
