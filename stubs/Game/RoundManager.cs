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
    public GameObject[] insideAINodes = new GameObject[0];
    public GameObject mapPropsContainer;
    public float scrapValueMultiplier = 1f;
    /// <summary>Every noise made, as (position, range, loudness).</summary>
    public readonly List<(Vector3 position, float range, float loudness)> noises = new List<(Vector3, float, float)>();
    public Transform spawnedScrapContainer;
    public GameObject[] outsideAINodes = new GameObject[0];
    public int numberOfEnemiesInScene;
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

    /// <summary>The level's power starts off or on; called once the level is generated.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetPowerOffAtStart()
    {
    }

    /// <summary>A noise heard by enemies within range.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlayAudibleNoise(Vector3 noisePosition, float noiseRange = 10f, float noiseLoudness = 0.5f, int timesPlayedInSameSpot = 0, bool isInElevator = false, int noiseID = 0)
    {
        noises.Add((noisePosition, noiseRange, noiseLoudness));
    }

    /// <summary>Plays one of the clips on the source (a random one if asked).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int PlayRandomClip(AudioSource audioSource, AudioClip[] clipsArray, bool randomize = true, float oneShotVolume = 1f, int audibleNoiseID = 0, int maxIndex = 1000)
    {
        if (clipsArray == null || clipsArray.Length == 0) return -1;
        int index = randomize ? Random.Range(0, Mathf.Min(clipsArray.Length, maxIndex)) : 0;
        audioSource.PlayOneShot(clipsArray[index], oneShotVolume);
        return index;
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

    /// <summary>Where the level's main entrance stands, outside or inside as asked (its teleport point if asked); the origin when the level has none.</summary>
    public static Vector3 FindMainEntrancePosition(bool getTeleportPosition = false, bool getOutsideEntrance = false)
    {
        var entrance = FindMainEntranceScript(getOutsideEntrance);
        if (entrance == null) return Vector3.zero;
        return getTeleportPosition && entrance.entrancePoint != null ? entrance.entrancePoint.position : entrance.transform.position;
    }

    /// <summary>The level (its dungeon and props) has finished generating.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinishGeneratingLevel()
    {
        if (mapPropsContainer == null) mapPropsContainer = new GameObject("MapPropsContainer");
    }

    /// <summary>A random point within the radius on the navigation mesh; the point itself when none is found (a radius of 0 finds none).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Vector3 GetRandomNavMeshPositionInRadius(Vector3 pos, float radius = 10f, UnityEngine.AI.NavMeshHit navHit = default(UnityEngine.AI.NavMeshHit))
    {
        float y = pos.y;
        pos = Random.insideUnitSphere * radius + pos;
        pos.y = y;
        if (radius > 0f && UnityEngine.AI.NavMesh.SamplePosition(pos, out navHit, radius, -1)) return navHit.position;
        Debug.Log("Unable to get random nav mesh position in radius! Returning old pos");
        return pos;
    }

    /// <summary>A point in the box of that half size around the position, drawn from the given random.</summary>
    public Vector3 GetRandomNavMeshPositionInBoxPredictable(Vector3 pos, float radius = 10f, UnityEngine.AI.NavMeshHit navHit = default, System.Random randomSeed = null, int layerMask = -1)
    {
        randomSeed ??= new System.Random();
        float Offset() => ((float)randomSeed.NextDouble() * 2f - 1f) * radius;
        return pos + new Vector3(Offset(), 0f, Offset());
    }

    /// <summary>The yaw (degrees) of the direction with the most free room around the position.</summary>
    public float YRotationThatFacesTheFarthestFromPosition(Vector3 pos, float maxDistance = 25f, int resolution = 6)
    {
        float best = 0f, bestDistance = -1f;
        for (int i = 0; i < resolution; i++)
        {
            float yaw = 360f / resolution * i;
            var direction = Quaternion.Euler(0f, yaw, 0f) * Vector3.forward;
            float distance = Physics.Raycast(pos, direction, out var hit, maxDistance, StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore) ? hit.distance : maxDistance;
            if (distance > bestDistance) { bestDistance = distance; best = yaw; }
        }
        return best;
    }

    /// <summary>The round's scene objects go early as the ship leaves: the spawned enemies are despawned.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UnloadSceneObjectsEarly()
    {
        foreach (var enemy in SpawnedEnemies.ToArray())
            if (enemy != null && enemy.NetworkObject != null && enemy.NetworkObject.IsSpawned) enemy.NetworkObject.Despawn();
        SpawnedEnemies.Clear();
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
