// Stand-in for the content library's sound helpers: sound sets with a no-repeat randomizer, the clip registrar by name,
// and one-shot audio played at a transform and sent through walkie-talkies.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolidLib.Components.Sound
{
    public class SoundSet : ScriptableObject
    {
        public AudioClip[] sounds = new AudioClip[0];

        public AudioClip GetAudioClip(int index) => sounds[index];
        public string GetAudioClipName(int index) => sounds[index].name;

        /// <summary>Hands out every clip index once, in an order drawn from the map seed, before any repeats.</summary>
        public class UniqueRandomizer
        {
            private readonly SoundSet set;
            private readonly System.Random random = new System.Random(StartOfRound.Instance?.randomMapSeed ?? 0);
            private readonly Queue<int> bag = new Queue<int>();

            public UniqueRandomizer(SoundSet set) { this.set = set; }

            public int GetNextStableRandomIndex()
            {
                if (bag.Count == 0)
                    foreach (int i in Enumerable.Range(0, set.sounds.Length).OrderBy(_ => random.Next())) bag.Enqueue(i);
                return bag.Count == 0 ? 0 : bag.Dequeue();
            }
        }
    }

    public static class SSoundManager
    {
        /// <summary>Every audio clip of the bundles the library loaded, by name.</summary>
        internal static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

        public class AudioSourceHandle { }

        public static AudioClip GetAudioClipFromNameRegistrar(string name) => name != null && clips.TryGetValue(name, out var clip) ? clip : null;
    }

    public static class SoundExtensions
    {
        public static void TransmitOneShotAudio(this Transform transform, AudioClip clip, float volume, float pitch = 1f)
        {
            var source = transform.GetComponent<AudioSource>();
            if (source == null) { AudioSource.PlayClipAtPoint(clip, transform.position, volume); return; }
            source.pitch = pitch;
            source.PlayOneShot(clip, volume);
            WalkieTalkie.TransmitOneShotAudio(source, clip, volume);
        }
    }
}
