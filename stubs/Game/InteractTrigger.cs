// Stand-in for the game's InteractTrigger: what a player interacts with; its event runs with the player.
using System.Runtime.CompilerServices;
using UnityEngine;

public class InteractTrigger : MonoBehaviour
{
    public string hoverTip = "";
    public bool interactable = true;
    public bool hasTriggered;
    public float cooldownTime;
    public InteractEvent onInteract = new InteractEvent();

    /// <summary>The player interacts: the listeners run.</summary>
    public void Interact(Transform playerTransform)
    {
        if (!interactable) return;
        onInteract.Invoke(playerTransform.GetComponent<GameNetcodeStuff.PlayerControllerB>());
    }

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
