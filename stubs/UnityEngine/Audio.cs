// Stand-in for the Unity engine: audio clips and sources; no output device, a played sound prints one line.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // Stand-in only: the player makes the clips that a scene would hold.
        public AudioClip() : this("clip", 1f) { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }

        public float length { get; private set; }
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float start;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;

        // A non-looping clip plays for its length of simulated time, counted from the end of any delay.
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && (clip == null || Time.time >= start + clip.length)) playing = false;
                return playing;
            }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            playing = true;
            start = Time.time + delay;
            System.Console.WriteLine("[sound] " + clip.name);
        }

        public void Stop()
        {
            if (playing && clip != null) System.Console.WriteLine("[sound] " + clip.name + " stopped");
            playing = false;
        }
    }
}
