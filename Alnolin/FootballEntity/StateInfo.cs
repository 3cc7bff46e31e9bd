/*
 * Holds tuning for the entity's timed states. Each Vector2 is a min/max pair, and the Get methods
 * return absolute Time.time deadlines. For example, with Interval (10,20) at time 100, GetInterval
 * returns a value between 110 and 120. Range packs the minimum into x and a random span into y..z,
 * so the default (1,5,7) gives MinRange 1 and GetRange between 5 and 7.
 */
using UnityEngine;

namespace Alnolin.FootballEntity
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Alnolin/Football Entity/State Info")]
    public class StateInfo : ScriptableObject
    {
        public Vector2 Interval;
        public Vector3 Range = new Vector3(1, 5f, 7);
        public Vector2 Stalking;
        public Vector2 Staring;
        public float Retry = 5f;
        public Vector2Int Counter;

        public AudioClip[] VanishClips;

        public float GetInterval() => Time.time + UnityEngine.Random.Range(Interval.x, Interval.y);
        public float GetStalking() => Time.time + UnityEngine.Random.Range(Stalking.x, Stalking.y);
        public float GetStaring() => Time.time + UnityEngine.Random.Range(Staring.x, Staring.y);
        public float GetRange() => UnityEngine.Random.Range(Range.y, Range.z);
        public float MinRange => Range.x;
        public float GetRetry() => Time.time + Retry;
        /// <summary>
        /// Integer Random.Range excludes its maximum, so the +1 makes Counter.y inclusive: (2,4)
        /// yields 2, 3 or 4.
        /// </summary>
        public int GetCounter() => UnityEngine.Random.Range(Counter.x, Counter.y + 1);

        public void PlayRandomVanishClip(AudioSource source, bool oneShot = true, bool world = false)
        {
            PlayRandomClipAt(source, VanishClips, oneShot, world);
        }

        public static void PlayRandomClipAt(AudioSource source, AudioClip[] clips, bool oneShot = true, bool world = false)
        {
            // An empty array plays nothing.
            if (clips.Length == 0) return;
            var clip = clips[UnityEngine.Random.Range(0, clips.Length)];
            if (world)
            {
                // Plays through a temporary source at this position, using this source's volume.
                AudioSource.PlayClipAtPoint(clip, source.transform.position, source.volume);
            }
            else
            {
                if (oneShot)
                {
                    source.PlayOneShot(clip);
                }
                else
                {
                    // Non-one-shot playback replaces whatever clip the source is playing.
                    if (source.isPlaying)
                        source.Stop();

                    source.clip = clip;
                    source.Play();
                }
            }
        }
    }
}
