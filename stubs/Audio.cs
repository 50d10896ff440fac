// Stand-in for Unity's audio (UnityEngine.AudioClip, AudioSource): nothing is heard; a source is playing
// until its clip's length has passed.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public float minDistance = 1;
        public float maxDistance = 500;
        [System.NonSerialized] float startedAt = float.NegativeInfinity;

        public bool isPlaying => clip != null && Time.realtime - startedAt < clip.length;

        /// <summary>
        /// Nothing is heard, and there is no looping and pitch does not affect duration, so
        /// isPlaying ends one clip length after Play, unlike Unity.
        /// </summary>
        public void Play()
        {
            startedAt = Time.realtime;
        }

        public void Stop()
        {
            startedAt = float.NegativeInfinity;
        }
    }
}
