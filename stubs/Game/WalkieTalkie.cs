// Stand-in for the game's walkie-talkie.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class WalkieTalkie : GrabbableObject
{
    public static List<WalkieTalkie> allWalkieTalkies = new List<WalkieTalkie>();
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
