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
    public GameObject[] outsideAINodes = new GameObject[0];
    public List<Animator> allPoweredLightsAnimators = new List<Animator>();
    public UnityEngine.AI.NavMeshHit navHit;
    public bool GotNavMeshPositionResult;
    public bool hasInitializedLevelRandomSeed;
    public System.Random LevelRandom;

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

    public void InitializeRandomNumberGenerators()
    {
        LevelRandom = new System.Random(StartOfRound.Instance != null ? StartOfRound.Instance.randomMapSeed : 0);
        hasInitializedLevelRandomSeed = true;
    }

    /// <summary>Every powered light of the level flickers.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FlickerLights(bool flickerFlashlights = false, bool disableFlashlights = false)
    {
        foreach (var light in allPoweredLightsAnimators) if (light != null) light.SetTrigger("Flicker");
    }

    /// <summary>The nearest point of the navigation mesh within the radius; GotNavMeshPositionResult tells whether one was found.</summary>
    public Vector3 GetNavMeshPosition(Vector3 pos, UnityEngine.AI.NavMeshHit navMeshHit = default, float sampleRadius = 5f, int areaMask = -1)
    {
        GotNavMeshPositionResult = UnityEngine.AI.NavMesh.SamplePosition(pos, out navMeshHit, sampleRadius, areaMask);
        return GotNavMeshPositionResult ? navMeshHit.position : pos;
    }

    public Vector3 GetRandomNavMeshPositionInRadiusSpherical(Vector3 pos, float radius = 10f, UnityEngine.AI.NavMeshHit navHit = default)
    {
        pos += Random.insideUnitSphere * radius;
        return UnityEngine.AI.NavMesh.SamplePosition(pos, out navHit, radius, -1) ? navHit.position : pos;
    }

    /// <summary>The main entrance (id 0), outside or inside the facility.</summary>
    public static EntranceTeleport FindMainEntranceScript(bool getOutsideEntrance = false)
    {
        foreach (var e in FindObjectsOfType<EntranceTeleport>())
            if (e.entranceId == 0 && e.isEntranceToBuilding == getOutsideEntrance) return e;
        return null;
    }
}
