// Stand-in for the game's EnemyAICollisionDetect: the enemy's trigger collider, telling its AI which player it touches and handing it the hits it takes.
using GameNetcodeStuff;
using UnityEngine;

public class EnemyAICollisionDetect : MonoBehaviour, IHittable
{
    public EnemyAI mainScript;

    bool IHittable.Hit(int force, Vector3 hitDirection, PlayerControllerB playerWhoHit, bool playHitSFX, int hitID)
    {
        mainScript.HitEnemyOnLocalClient(force, hitDirection, playerWhoHit, playHitSFX, hitID);
        return true;
    }

    /// <summary>Each frame, as the engine's trigger stay: every player collider inside this object's collider is reported.</summary>
    private void Update()
    {
        var own = GetComponent<Collider>();
        if (own == null || !own.enabled || mainScript == null) return;
        var b = own.bounds;
        foreach (var other in Physics.OverlapBox(b.center, b.extents))
            if (other.GetComponent<PlayerControllerB>() != null) mainScript.OnCollideWithPlayer(other);
    }
}
