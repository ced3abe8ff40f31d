// Stand-in for UnityEngine's AudioSource and AudioClip: nothing is heard;
// Play and PlayOneShot print "[sound] CLIPNAME" to the transcript, and isPlaying is true from
// Play until Stop.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip { get; set; }
        public bool isPlaying { get { return playing; } }

        bool CanPlay { get { return enabled && gameObject.activeInHierarchy; } }

        public void Play()
        {
            if (!CanPlay) return;
            playing = true;
            Announce(clip);
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (CanPlay) Announce(clip);
        }

        static void Announce(AudioClip c)
        {
            if (c != null) Engine.Print("[sound] " + c.name);
        }
    }
}
