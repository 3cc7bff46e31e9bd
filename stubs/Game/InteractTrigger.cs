// Stand-in for the game's InteractTrigger: what a player presses the interact key on.
using System;
using GameNetcodeStuff;
using UnityEngine;
using UnityEngine.Events;

public class InteractTrigger : MonoBehaviour
{
    [Serializable]
    public class InteractEvent : UnityEvent<PlayerControllerB> { }

    public string hoverTip = "";
    public bool interactable = true;
    public bool hasTriggered;
    public float cooldownTime;
    public InteractEvent onInteract = new InteractEvent();

    /// <summary>The player interacts: the listeners run.</summary>
    public void Interact(Transform playerTransform)
    {
        if (!interactable) return;
        onInteract.Invoke(playerTransform.GetComponent<PlayerControllerB>());
    }
}
