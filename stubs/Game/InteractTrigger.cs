// Stand-in for the game's InteractTrigger: a spot the player can interact with.
using UnityEngine;

public class InteractTrigger : MonoBehaviour
{
    public bool interactable = true;
}
