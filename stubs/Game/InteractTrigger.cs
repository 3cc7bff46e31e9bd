// Stand-in for the game's InteractTrigger: what a player interacts with; its event runs with the player.
using System.Runtime.CompilerServices;
using UnityEngine;

public class InteractTrigger : MonoBehaviour
{
    public bool interactable = true;
    public InteractEvent onInteract = new InteractEvent();

    public bool specialCharacterAnimation;
    public bool isLadder;
    public bool interactedEarly;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HoldInteractNotFilled()
    {
        Debug.Log(string.Format("{0}; {1}", specialCharacterAnimation, isLadder));
        if (specialCharacterAnimation && !isLadder)
        {
            Debug.Log("Set on interact early");
            interactedEarly = true;
        }
    }
}
