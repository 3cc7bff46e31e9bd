// Stand-in for the game's quicksand, which sinks the player standing in it.
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using UnityEngine;

public class QuicksandTrigger : MonoBehaviour
{
    public bool sinkingLocalPlayer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnTriggerStay(Collider other)
    {
        if (!sinkingLocalPlayer && other.gameObject.GetComponent<PlayerControllerB>() != null)
        {
            // The player's sourcesCausingSinking is not raised in this stub, unlike the game,
            // which raises it here.
            sinkingLocalPlayer = true;
            Debug.Log("Set local player to sinking!");
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnExit(Collider other)
    {
        if (!sinkingLocalPlayer)
        {
            Debug.Log("Quicksand is not sinking local player!");
            return;
        }
        Debug.Log("Quicksand is sinking local player!");
        if (other.gameObject.GetComponent<PlayerControllerB>() == null)
        {
            Debug.Log("Quicksand is sinking local player! B");
            return;
        }
        Debug.Log("Quicksand is sinking local player! C");
        sinkingLocalPlayer = false;
    }
}
