// Stand-in for the game's EnemyAI: the base of every enemy's AI.
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

public class EnemyAI : NetworkBehaviour
{
    public EnemyType enemyType;
    public bool isEnemyDead;

    public AudioSource creatureVoice;
    public AudioSource creatureSFX;
    public Animator creatureAnimator;
    public Transform eye;
    public NavMeshAgent agent;
    public GameObject[] allAINodes = new GameObject[0];
    public SkinnedMeshRenderer[] skinnedMeshRenderers = new SkinnedMeshRenderer[0];
    public MeshRenderer[] meshRenderers = new MeshRenderer[0];
    public PlayerControllerB targetPlayer;
    public Vector3 destination;
    public Vector3 serverPosition;
    public bool moveTowardsDestination = true;
    public bool movingTowardsTargetPlayer;
    public bool isClientCalculatingAI;
    public int currentBehaviourStateIndex;
    public int previousBehaviourStateIndex;
    public float AIIntervalTime = 0.2f;
    public float updateDestinationInterval;

    /// <summary>Finds the level's AI nodes and the agent.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Start()
    {
        agent ??= GetComponentInChildren<NavMeshAgent>();
        allAINodes = GameObject.FindGameObjectsWithTag("AINode");
        serverPosition = transform.position;
    }

    /// <summary>On the owner, follows the target player and runs the AI every AIIntervalTime seconds.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Update()
    {
        if (isEnemyDead || !IsOwner) return;
        if (movingTowardsTargetPlayer && targetPlayer != null) destination = targetPlayer.transform.position;
        updateDestinationInterval -= Time.deltaTime;
        if (updateDestinationInterval > 0f) return;
        updateDestinationInterval = AIIntervalTime;
        DoAIInterval();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void DoAIInterval()
    {
        if (moveTowardsDestination && agent != null) agent.SetDestination(destination);
        SyncPositionToClients();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnCollideWithPlayer(Collider other)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void EnableEnemyMesh(bool enable, bool overrideDoNotSet = false)
    {
        foreach (var r in skinnedMeshRenderers) r.enabled = enable;
        foreach (var r in meshRenderers) r.enabled = enable;
    }

    public void SwitchToBehaviourStateOnLocalClient(int stateIndex)
    {
        previousBehaviourStateIndex = currentBehaviourStateIndex;
        currentBehaviourStateIndex = stateIndex;
    }

    public void SetMovingTowardsTargetPlayer(PlayerControllerB playerScript)
    {
        movingTowardsTargetPlayer = true;
        targetPlayer = playerScript;
    }

    public bool SetDestinationToPosition(Vector3 position, bool checkForPath = false)
    {
        moveTowardsDestination = true;
        movingTowardsTargetPlayer = false;
        destination = position;
        return true;
    }

    public void SyncPositionToClients() => serverPosition = transform.position;

    /// <summary>Hands the enemy to another client, which then runs its AI.</summary>
    public void ChangeOwnershipOfEnemy(ulong newOwnerClientId)
    {
        if (NetworkObject != null && NetworkObject.OwnerClientId != newOwnerClientId) NetworkObject.ChangeOwnership(newOwnerClientId);
    }

    public void SetClientCalculatingAI(bool enable)
    {
        isClientCalculatingAI = enable;
        if (agent != null) agent.enabled = enable;
    }

    /// <summary>The local, living, controlled player behind the collider, if this enemy may touch them.</summary>
    public PlayerControllerB MeetsStandardPlayerCollisionConditions(Collider other, bool inKillAnimation = false, bool overrideIsInsideFactoryCheck = false)
    {
        if (isEnemyDead || inKillAnimation) return null;
        var player = other.gameObject.GetComponent<PlayerControllerB>();
        if (player == null || player != GameNetworkManager.Instance.localPlayerController || player.isPlayerDead || !player.isPlayerControlled) return null;
        return player;
    }
}
