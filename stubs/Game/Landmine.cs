// Stand-in for the game's landmine: its explosion kills the players within the kill range and hurts those within the damage range.
using System.Collections;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

public class Landmine : NetworkBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SpawnExplosion(Vector3 explosionPosition, bool spawnExplosionEffect = false, float killRange = 1f, float damageRange = 1f)
    {
        // spawnExplosionEffect is ignored, so no effect is created. The game spawns its explosion
        // effect when this flag is set.
        foreach (var player in FindObjectsOfType<PlayerControllerB>())
        {
            float distance = Vector3.Distance(player.transform.position, explosionPosition);
            if (player.isPlayerDead || distance >= Mathf.Max(killRange, damageRange)) continue;
            if (distance < killRange) player.KillPlayer(Vector3.zero, true, CauseOfDeath.Blast);
            else player.DamagePlayer(50, true, true, CauseOfDeath.Blast);
        }
    }

    public bool hasExploded;
    public AudioSource mineAudio;

    public void SetOffMineAnimation()
    {
        hasExploded = true;
        StartCoroutine(Detonate());
    }

    private IEnumerator Detonate()
    {
        yield return new WaitForSeconds(0.5f);
        foreach (var player in StartOfRound.Instance.allPlayerScripts)
            if (Vector3.Distance(player.transform.position, transform.position) < 6f) player.DamagePlayer(100, true, true, CauseOfDeath.Blast);
    }

    public IEnumerator TriggerOtherMineDelayed(Landmine mine)
    {
        if (mine.hasExploded) yield break;
        mine.hasExploded = true;
        yield return new WaitForSeconds(0.2f);
        mine.SetOffMineAnimation();
    }
}
