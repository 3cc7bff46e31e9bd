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
}

public class EnemyAI : NetworkBehaviour
{
    public EnemyType enemyType;
    public bool isEnemyDead;
    public UnityEngine.AI.NavMeshAgent agent;
    public int currentBehaviourStateIndex;
    public int previousBehaviourStateIndex;
    public GameNetcodeStuff.PlayerControllerB targetPlayer;
    public bool movingTowardsTargetPlayer;
    public Vector3 destination;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Update()
    {
        if (movingTowardsTargetPlayer && targetPlayer != null)
        {
            Debug.Log("Set destination to target player A");
            destination = targetPlayer.transform.position;
            Debug.Log("Set destination to target player B");
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool PlayerIsTargetable(GameNetcodeStuff.PlayerControllerB playerScript, bool cannotBeInShip = false, bool overrideInsideFactoryCheck = false)
    {
        if (cannotBeInShip && playerScript.isInHangarShipRoom)
        {
            Debug.Log("Targetable A");
            return false;
        }
        return playerScript.isPlayerControlled && !playerScript.isPlayerDead;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SwitchToBehaviourStateOnLocalClient(int stateIndex)
    {
        Debug.Log(string.Format("Current behaviour state: {0}", currentBehaviourStateIndex));
        if (currentBehaviourStateIndex != stateIndex)
        {
            Debug.Log(string.Format("CHANGING BEHAVIOUR STATE!!! to {0}", stateIndex));
            previousBehaviourStateIndex = currentBehaviourStateIndex;
            currentBehaviourStateIndex = stateIndex;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GameNetcodeStuff.PlayerControllerB MeetsStandardPlayerCollisionConditions(Collider other, bool inKillAnimation = false, bool overrideIsInsideFactoryCheck = false)
    {
        if (isEnemyDead || inKillAnimation) return null;
        GameNetcodeStuff.PlayerControllerB component = other.gameObject.GetComponent<GameNetcodeStuff.PlayerControllerB>();
        if (component == null) return null;
        if (!PlayerIsTargetable(component, false, overrideIsInsideFactoryCheck))
        {
            Debug.Log("Player is not targetable");
            return null;
        }
        return component;
    }
}
