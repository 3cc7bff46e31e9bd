// Stand-in for the game's landmine: its explosion kills the players within the kill range and hurts those within the damage range.
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

public class Landmine : NetworkBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SpawnExplosion(Vector3 explosionPosition, bool spawnExplosionEffect = false, float killRange = 1f, float damageRange = 1f)
    {
        foreach (var player in FindObjectsOfType<PlayerControllerB>())
        {
            float distance = Vector3.Distance(player.transform.position, explosionPosition);
            if (player.isPlayerDead || distance >= Mathf.Max(killRange, damageRange)) continue;
            player.health = distance < killRange ? 0 : Mathf.Max(0, player.health - 50);
            player.isPlayerDead = player.health == 0;
        }
    }
}
