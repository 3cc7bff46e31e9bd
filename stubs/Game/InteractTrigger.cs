// Stand-in for the game's InteractTrigger: what a player interacts with; its event runs with the player.
using UnityEngine;

public class InteractTrigger : MonoBehaviour
{
    public bool interactable = true;
    public InteractEvent onInteract = new InteractEvent();
}
