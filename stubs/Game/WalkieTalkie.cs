// Stand-in for the game's walkie-talkie: a sound made near a transmitting walkie is heard through the others.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class WalkieTalkie : GrabbableObject
{
    public static List<WalkieTalkie> allWalkieTalkies = new List<WalkieTalkie>();
    public bool isBeingUsed;
    public AudioSource target;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void TransmitOneShotAudio(AudioSource audioSource, AudioClip clip, float vol = 1f)
    {
        if (clip == null || audioSource == null) return;
        foreach (var walkie in allWalkieTalkies)
            if (walkie && walkie.isBeingUsed && walkie.target != null && Vector3.Distance(walkie.transform.position, audioSource.transform.position) < 6f)
                walkie.target.PlayOneShot(clip, vol);
    }
}
