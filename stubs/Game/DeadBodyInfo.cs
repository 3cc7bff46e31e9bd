// Stand-in for the game's DeadBodyInfo: a dead player's body, which an enemy can carry by one limb.
using GameNetcodeStuff;
using UnityEngine;

public class DeadBodyInfo : MonoBehaviour
{
    public PlayerControllerB playerScript;
    public Rigidbody[] bodyParts = new Rigidbody[0];
    public Transform attachedTo;
    public Rigidbody attachedLimb;
    public bool matchPositionExactly;
    public float speedMultiplier = 1f;
    public CauseOfDeath causeOfDeath;

    /// <summary>An attached body follows what holds it.</summary>
    private void LateUpdate()
    {
        if (attachedTo != null) transform.position = attachedTo.position;
    }
}
