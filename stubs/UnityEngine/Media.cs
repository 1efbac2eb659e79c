// Stands in for the Unity engine's sound, animation and rendering: there is no screen and no sound device here,
// so each event is printed as a line of the log instead.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class Material : Object { }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public enum PlayMode { StopAll }

    public class Animation : Component
    {
        public void Play(string animation) => Debug.Log(gameObject.name + " plays " + animation);
        /// <summary>
        /// The mode is ignored here. In Unity, StopAll also stops every other animation on the
        /// object.
        /// </summary>
        public void Play(string animation, PlayMode mode) => Play(animation);
    }

    // its time runs with Time.time while it plays and goes back to 0 on Stop
    public class AudioSource : Component
    {
        float offset, startedAt;
        bool playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public float time
        {
            get => playing ? offset + Time.time - startedAt : offset;
            set { offset = value; startedAt = Time.time; }
        }

        public void Play()
        {
            startedAt = Time.time;
            playing = true;
            Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture, "music {0} from {1:0.00}", clip.name, offset));
        }

        public void Stop()
        {
            playing = false;
            offset = 0;
        }

        public void PlayOneShot(AudioClip clip) => Debug.Log("sound " + clip.name);
    }
}
