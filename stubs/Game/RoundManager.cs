// Stand-in for the game's RoundManager: loads a level, spawns what its lists hold.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class RoundManager : NetworkBehaviour
{
    public static RoundManager Instance { get; private set; }

    public SelectableLevel currentLevel;
    public List<EnemyAI> SpawnedEnemies = new List<EnemyAI>();
    public Transform spawnedScrapContainer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        Instance = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadNewLevel(int randomSeed, SelectableLevel newLevel)
    {
        currentLevel = newLevel;
        if (StartOfRound.Instance != null)
        {
            StartOfRound.Instance.currentLevel = newLevel;
            StartOfRound.Instance.randomMapSeed = randomSeed;
        }
    }

    /// <summary>Spawns an enemy of the given type on the server; its AI starts with the next frames.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public NetworkObjectReference SpawnEnemyGameObject(Vector3 spawnPosition, float yRot, int enemyNumber, EnemyType enemyType = null)
    {
        enemyType ??= currentLevel.Enemies[enemyNumber].enemyType;
        var go = Instantiate(enemyType.enemyPrefab, spawnPosition, Quaternion.Euler(0f, yRot, 0f));
        var netObject = go.GetComponentInChildren<NetworkObject>();
        netObject.Spawn(true);
        var ai = go.GetComponent<EnemyAI>();
        if (ai != null) SpawnedEnemies.Add(ai);
        enemyType.numberSpawned++;
        return netObject;
    }
}

public class EnemyAI : NetworkBehaviour
{
    public EnemyType enemyType;
    public bool isEnemyDead;
}
