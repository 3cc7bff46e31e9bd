// Stand-in for the game's EnemyAICollisionDetect: an enemy's hit box, pointing at its AI; a player touching it reaches the AI.
using UnityEngine;

public class EnemyAICollisionDetect : MonoBehaviour
{
    public EnemyAI mainScript;

    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player")) mainScript.OnCollideWithPlayer(other);
    }
}
