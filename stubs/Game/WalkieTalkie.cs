// Stand-in for the game's walkie-talkie: a sound made near a transmitting walkie is heard through the others.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class WalkieTalkie : GrabbableObject
{
    public static List<WalkieTalkie> allWalkieTalkies = new List<WalkieTalkie>();
    /// <summary>Every one-shot sent through the walkie-talkies.</summary>
    public static readonly List<AudioClip> transmitted = new List<AudioClip>();
    public AudioSource target;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void TransmitOneShotAudio(AudioSource audioSource, AudioClip clip, float vol = 1f)
    {
        // The clip is recorded before the null and distance checks, so it is listed even when no
        // walkie-talkie plays it; the game's walkie-talkie keeps no such list.
        if (clip != null) transmitted.Add(clip);
        if (clip == null || audioSource == null) return;
        foreach (var walkie in allWalkieTalkies)
            if (walkie && walkie.isBeingUsed && walkie.target != null && Vector3.Distance(walkie.transform.position, audioSource.transform.position) < 6f)
                walkie.target.PlayOneShot(clip, vol);
    }

    public bool speakingIntoWalkieTalkie;
    public int transmissionsHeard;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetLocalClientSpeaking(bool speaking)
    {
        Debug.Log(string.Format("Set local client speaking on walkie talkie: {0}", speaking));
        speakingIntoWalkieTalkie = speaking;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SendWalkieTalkieStartTransmissionSFX(int playerId)
    {
        Debug.Log("Walkie talkie A");
        for (int i = 0; i < allWalkieTalkies.Count; i++)
        {
            Debug.Log(string.Format("Walkie talkie #{0} {1} B", i, allWalkieTalkies[i].gameObject.name));
            Debug.Log(string.Format("is walkie being used: {0}", allWalkieTalkies[i].isBeingUsed));
            if (allWalkieTalkies[i] != this && allWalkieTalkies[i].isBeingUsed)
            {
                Debug.Log(string.Format("Walkie talkie #{0}  {1} C", i, allWalkieTalkies[i].gameObject.name));
                allWalkieTalkies[i].transmissionsHeard++;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool PlayerIsHoldingAnotherWalkieTalkie(WalkieTalkie walkieTalkie)
    {
        if (walkieTalkie.playerHeldBy == null)
        {
            Debug.Log("False A");
            return false;
        }
        if (walkieTalkie.playerHeldBy.isPlayerDead)
        {
            Debug.Log("False B");
            return false;
        }
        if (!walkieTalkie.isBeingUsed)
        {
            Debug.Log("False C");
            return false;
        }
        Debug.Log(string.Format("{0}", walkieTalkie.isPocketed));
        return !walkieTalkie.isPocketed;
    }
}
