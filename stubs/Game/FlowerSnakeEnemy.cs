// Stand-in for the game's flower snake enemy.
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using UnityEngine;

public class FlowerSnakeEnemy : EnemyAI
{
    public PlayerControllerB clingingToPlayer;
    public bool flying;

    /// <summary>
    /// This is declared without override, so the call in EnemyAI.Update reaches the base
    /// DoAIInterval and not this one. The game's snake overrides it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoAIInterval()
    {
        Debug.Log("FS 1");
        if (clingingToPlayer == null) return;
        Debug.Log("FS 2");
        if (clingingToPlayer.isPlayerDead) { Debug.Log("FS 3"); clingingToPlayer = null; return; }
        flying = true;
        Debug.Log("FS 4");
    }
}
