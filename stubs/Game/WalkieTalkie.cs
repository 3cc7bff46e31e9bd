// Stand-in for the game's walkie-talkie: a one-shot sound near a transmitting walkie-talkie is heard through the others.
using System.Collections.Generic;
using UnityEngine;

public class WalkieTalkie : GrabbableObject
{
    /// <summary>Every one-shot sent through the walkie-talkies.</summary>
    public static readonly List<AudioClip> transmitted = new List<AudioClip>();

    public static void TransmitOneShotAudio(AudioSource audioSource, AudioClip clip, float vol = 1f)
    {
        if (clip != null) transmitted.Add(clip);
    }
}
