// Stand-in for the game's EnemyAI: the base of every enemy's AI.
using System.Linq;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

public class EnemyAI : NetworkBehaviour
{
    public EnemyType enemyType;
    public bool isEnemyDead;
    public int enemyHP = 3;
    public Animator creatureAnimator;
    public AudioSource creatureVoice;
    public AudioSource creatureSFX;
    public Transform eye;
    public NavMeshAgent agent;
    public SkinnedMeshRenderer[] skinnedMeshRenderers = new SkinnedMeshRenderer[0];
    public MeshRenderer[] meshRenderers = new MeshRenderer[0];
    public PlayerControllerB targetPlayer;
    public int currentBehaviourStateIndex;
    public int previousBehaviourStateIndex;
    public int thisEnemyIndex;
    public float AIIntervalTime = 0.2f;
    public bool isOutside;
    public bool moveTowardsDestination = true;
    public Vector3 destination;
    public float mostOptimalDistance = 2000f;
    public float tempDist;
    public float stunNormalizedTimer;
    public AISearchRoutine currentSearch;
    private float updateDestinationInterval;

    public virtual void Start()
    {
        if (agent == null) agent = GetComponentInChildren<NavMeshAgent>();
        thisEnemyIndex = RoundManager.Instance.numberOfEnemiesInScene++;
        destination = transform.position;
        isOutside = enemyType != null && enemyType.isOutsideEnemy;
        foreach (var hitBox in GetComponentsInChildren<EnemyAICollisionDetect>()) hitBox.mainScript ??= this;
    }

    /// <summary>The owner runs the AI every AIIntervalTime; a stun wears off with time.</summary>
    public virtual void Update()
    {
        if (stunNormalizedTimer > 0f) stunNormalizedTimer -= Time.deltaTime / (enemyType?.stunTimeMultiplier ?? 1f);
        if (isEnemyDead || !IsOwner) return;
        updateDestinationInterval -= Time.deltaTime;
        if (updateDestinationInterval > 0f) return;
        updateDestinationInterval = AIIntervalTime;
        DoAIInterval();
    }

    public virtual void DoAIInterval()
    {
        if (moveTowardsDestination && agent != null && agent.enabled) agent.SetDestination(destination);
    }

    public bool SetDestinationToPosition(Vector3 position, bool checkForPath = false)
    {
        if (checkForPath && (agent == null || !agent.enabled || !NavMesh.CalculatePath(transform.position, position, agent.areaMask, new NavMeshPath()))) return false;
        moveTowardsDestination = true;
        destination = position;
        return true;
    }

    public void SwitchToBehaviourStateOnLocalClient(int stateIndex)
    {
        if (currentBehaviourStateIndex == stateIndex) return;
        previousBehaviourStateIndex = currentBehaviourStateIndex;
        currentBehaviourStateIndex = stateIndex;
    }

    public void SwitchToBehaviourState(int stateIndex) => SwitchToBehaviourClientRpc(stateIndex);

    [ServerRpc(RequireOwnership = false)]
    public void SwitchToBehaviourServerRpc(int stateIndex) => SwitchToBehaviourClientRpc(stateIndex);

    [ClientRpc]
    public void SwitchToBehaviourClientRpc(int stateIndex) => SwitchToBehaviourStateOnLocalClient(stateIndex);

    public bool PlayerIsTargetable(PlayerControllerB playerScript, bool cannotBeInShip = false, bool overrideInsideFactoryCheck = false) =>
        playerScript != null && playerScript.isPlayerControlled && !playerScript.isPlayerDead && playerScript.inAnimationWithEnemy == null && (!cannotBeInShip || !playerScript.isInHangarShipRoom);

    /// <summary>Targets the closest targetable player (in view when asked); keeps the old target within the buffer distance.</summary>
    public bool TargetClosestPlayer(float bufferDistance = 1.5f, bool requireLineOfSight = false, float viewWidth = 70f)
    {
        mostOptimalDistance = 2000f;
        var previous = targetPlayer;
        targetPlayer = null;
        var from = eye != null ? eye : transform;
        foreach (var player in StartOfRound.Instance.allPlayerScripts.Where(p => PlayerIsTargetable(p)))
        {
            var to = player.transform.position - from.position;
            if (requireLineOfSight && (Vector3.Angle(from.forward, to) > viewWidth || Physics.Linecast(from.position, player.transform.position, StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore))) continue;
            tempDist = to.magnitude;
            if (tempDist < mostOptimalDistance) { mostOptimalDistance = tempDist; targetPlayer = player; }
        }
        if (targetPlayer != null && previous != null && bufferDistance > 0f && Mathf.Abs(mostOptimalDistance - Vector3.Distance(transform.position, previous.transform.position)) < bufferDistance)
            targetPlayer = previous;
        return targetPlayer != null;
    }

    /// <summary>The touching collider's player, if alive and controlled and the enemy can act.</summary>
    public PlayerControllerB MeetsStandardPlayerCollisionConditions(Collider other, bool inKillAnimation = false, bool overrideIsInsideFactoryCheck = false)
    {
        if (isEnemyDead || inKillAnimation || stunNormalizedTimer > 0f) return null;
        var player = other.gameObject.GetComponent<PlayerControllerB>();
        if (player == null || player != GameNetworkManager.Instance.localPlayerController || !PlayerIsTargetable(player)) return null;
        return player;
    }

    public virtual void OnCollideWithPlayer(Collider other) { }

    public void HitEnemyOnLocalClient(int force = 1, Vector3 hitDirection = default, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1) =>
        HitEnemy(force, playerWhoHit, playHitSFX, hitID);

    public virtual void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1) { }

    public void KillEnemyOnOwnerClient(bool overrideDestroy = false)
    {
        if (IsOwner) KillEnemy(overrideDestroy);
    }

    public virtual void KillEnemy(bool destroy = false)
    {
        isEnemyDead = true;
        if (destroy && IsServer) NetworkObject.Despawn();
    }

    public void SetEnemyOutside(bool outside = false) => isOutside = outside;

    public void StopSearch(AISearchRoutine search, bool clear = true)
    {
        if (search != null) search.inProgress = false;
    }
}
