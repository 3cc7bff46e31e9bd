// Stand-in for the game's base enemy AI: behaviour states, the AI interval, movement through its agent, player queries, touches and hits.
using System.Linq;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

public class EnemyAI : NetworkBehaviour
{
    public EnemyType enemyType;
    public bool isEnemyDead;
    public int enemyHP = 3;
    public float AIIntervalTime = 0.2f;
    public float updateDestinationInterval;
    public NavMeshAgent agent;
    public Animator creatureAnimator;
    public AudioSource creatureVoice;
    public AudioSource creatureSFX;
    public AudioClip dieSFX;
    public Transform eye;
    public EnemyBehaviourState[] enemyBehaviourStates = new EnemyBehaviourState[0];
    public EnemyBehaviourState currentBehaviourState;
    public int currentBehaviourStateIndex;
    public int previousBehaviourStateIndex;
    public PlayerControllerB targetPlayer;
    public bool movingTowardsTargetPlayer;
    public bool moveTowardsDestination = true;
    public Vector3 destination;
    public float stunNormalizedTimer;
    public float openDoorSpeedMultiplier = 1f;
    public GameObject[] allAINodes = new GameObject[0];
    public Transform targetNode;
    public float mostOptimalDistance;
    public AISearchRoutine currentSearch;
    public Vector3 serverPosition;
    public SkinnedMeshRenderer[] skinnedMeshRenderers = new SkinnedMeshRenderer[0];
    public MeshRenderer[] meshRenderers = new MeshRenderer[0];
    public int thisEnemyIndex;
    public bool isOutside;
    public float tempDist;
    public bool isClientCalculatingAI;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Start()
    {
        agent ??= GetComponentInChildren<NavMeshAgent>();
        thisEnemyIndex = RoundManager.Instance.numberOfEnemiesInScene++;
        destination = transform.position;
        serverPosition = transform.position;
        isOutside = enemyType != null && enemyType.isOutsideEnemy;
        foreach (var hitBox in GetComponentsInChildren<EnemyAICollisionDetect>()) hitBox.mainScript ??= this;
        allAINodes = GameObject.FindGameObjectsWithTag("AINode");
        if (currentBehaviourStateIndex < enemyBehaviourStates.Length) currentBehaviourState = enemyBehaviourStates[currentBehaviourStateIndex];
    }

    /// <summary>Each frame: stun and target-following; on the owner, DoAIInterval every AIIntervalTime.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Update()
    {
        if (isEnemyDead) return;
        if (stunNormalizedTimer > 0f) stunNormalizedTimer -= Time.deltaTime / (enemyType != null ? enemyType.stunTimeMultiplier : 1f);
        if (movingTowardsTargetPlayer && targetPlayer != null)
        {
            Debug.Log("Set destination to target player A");
            destination = targetPlayer.transform.position;
            Debug.Log("Set destination to target player B");
        }
        if (IsOwner && (updateDestinationInterval -= Time.deltaTime) <= 0f)
        {
            updateDestinationInterval = AIIntervalTime;
            DoAIInterval();
        }
    }

    /// <summary>The AI's tick: walks the search routine, then heads for the destination.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void DoAIInterval()
    {
        if (currentSearch != null && currentSearch.inProgress && (currentSearch.currentTargetNode == null || Vector3.Distance(transform.position, currentSearch.currentTargetNode.transform.position) < 1f))
        {
            if (currentSearch.unsearchedNodes.Count == 0) currentSearch.unsearchedNodes = allAINodes.ToList();
            currentSearch.currentTargetNode = currentSearch.unsearchedNodes.FirstOrDefault();
            if (currentSearch.currentTargetNode != null)
            {
                currentSearch.unsearchedNodes.RemoveAt(0);
                SetDestinationToPosition(currentSearch.currentTargetNode.transform.position);
            }
        }
        if (moveTowardsDestination && agent != null) agent.SetDestination(destination);
        SyncPositionToClients();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnCollideWithPlayer(Collider other)
    {
    }

    public virtual void EnableEnemyMesh(bool enable, bool overrideDoNotSet = false)
    {
        foreach (var r in skinnedMeshRenderers) r.enabled = enable;
        foreach (var r in meshRenderers) r.enabled = enable;
    }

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

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
    {
    }

    /// <summary>A player counts if it is controlled and alive.</summary>
    public PlayerControllerB GetClosestPlayer(bool requireLineOfSight = false, bool cannotBeInShip = false, bool cannotBeNearShip = false)
    {
        var from = eye != null ? eye.position : transform.position;
        return StartOfRound.Instance.allPlayerScripts
            .Where(p => p != null && p.isPlayerControlled && !p.isPlayerDead && (!cannotBeInShip || !p.isInHangarShipRoom))
            .Where(p => !requireLineOfSight || !Physics.Linecast(from, p.gameplayCamera != null ? p.gameplayCamera.position : p.transform.position, StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore))
            .OrderBy(p => Vector3.Distance(transform.position, p.transform.position))
            .FirstOrDefault();
    }

    public bool SetDestinationToPosition(Vector3 position, bool checkForPath = false)
    {
        if (checkForPath && (agent == null || !agent.enabled || !NavMesh.CalculatePath(transform.position, position, agent.areaMask, new NavMeshPath()))) return false;
        moveTowardsDestination = true;
        movingTowardsTargetPlayer = false;
        destination = position;
        return true;
    }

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

    public void SetMovingTowardsTargetPlayer(PlayerControllerB playerScript)
    {
        targetPlayer = playerScript;
        movingTowardsTargetPlayer = true;
        moveTowardsDestination = true;
    }

    /// <summary>The AI node farthest from <paramref name="pos"/> (the offset-th), hidden from it if asked; mostOptimalDistance is its distance.</summary>
    public Transform ChooseFarthestNodeFromPosition(Vector3 pos, bool avoidLineOfSight = false, int offset = 0, bool doAsync = false, int maxAsyncIterations = 50, bool capDistance = false)
    {
        var node = allAINodes.Where(n => n != null)
            .Where(n => !avoidLineOfSight || Physics.Linecast(n.transform.position + Vector3.up, pos + Vector3.up, StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore))
            .OrderByDescending(n => Vector3.Distance(pos, n.transform.position))
            .Skip(offset).FirstOrDefault();
        mostOptimalDistance = node != null ? Vector3.Distance(pos, node.transform.position) : 0f;
        return node?.transform;
    }

    public void StartSearch(Vector3 startOfSearch, AISearchRoutine newSearch = null)
    {
        StopSearch(currentSearch);
        currentSearch = newSearch ?? new AISearchRoutine();
        currentSearch.unsearchedNodes = allAINodes.OrderBy(n => Vector3.Distance(startOfSearch, n.transform.position)).ToList();
        currentSearch.inProgress = true;
    }

    public void StopSearch(AISearchRoutine search, bool clear = true)
    {
        if (search == null) return;
        search.inProgress = false;
        search.currentTargetNode = null;
        if (clear) search.unsearchedNodes.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool PlayerIsTargetable(PlayerControllerB playerScript, bool cannotBeInShip = false, bool overrideInsideFactoryCheck = false)
    {
        if (cannotBeInShip && playerScript.isInHangarShipRoom)
        {
            Debug.Log("Targetable A");
            return false;
        }
        return playerScript.isPlayerControlled && !playerScript.isPlayerDead && playerScript.inAnimationWithEnemy == null;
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
            currentBehaviourState = stateIndex < enemyBehaviourStates.Length ? enemyBehaviourStates[stateIndex] : null;
        }
    }

    /// <summary>The touching player, if targetable and this enemy can touch.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PlayerControllerB MeetsStandardPlayerCollisionConditions(Collider other, bool inKillAnimation = false, bool overrideIsInsideFactoryCheck = false)
    {
        if (isEnemyDead || inKillAnimation || stunNormalizedTimer > 0f) return null;
        PlayerControllerB component = other.gameObject.GetComponent<PlayerControllerB>();
        if (component == null || component != GameNetworkManager.Instance.localPlayerController) return null;
        if (!PlayerIsTargetable(component, false, overrideIsInsideFactoryCheck))
        {
            Debug.Log("Player is not targetable");
            return null;
        }
        return component;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void KillEnemyOnOwnerClient(bool overrideDestroy = false)
    {
        if (!IsOwner || isEnemyDead || (enemyType != null && !enemyType.canDie)) return;
        KillEnemy(overrideDestroy || (enemyType != null && enemyType.destroyOnDeath));
    }

    public virtual void KillEnemy(bool destroy = false)
    {
        isEnemyDead = true;
        if (destroy && IsServer) NetworkObject.Despawn();
    }

    public void SetEnemyOutside(bool outside = false) => isOutside = outside;

    public void HitEnemyOnLocalClient(int force = 1, Vector3 hitDirection = default, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1) =>
        HitEnemy(force, playerWhoHit, playHitSFX, hitID);

    public void SwitchToBehaviourState(int stateIndex) => SwitchToBehaviourClientRpc(stateIndex);

    [ServerRpc(RequireOwnership = false)]
    public void SwitchToBehaviourServerRpc(int stateIndex) => SwitchToBehaviourClientRpc(stateIndex);

    [ClientRpc]
    public void SwitchToBehaviourClientRpc(int stateIndex)
    {
        if (stateIndex != currentBehaviourStateIndex) SwitchToBehaviourStateOnLocalClient(stateIndex);
    }

    /// <summary>Tells the clients where this enemy is now.</summary>
    public void SyncPositionToClients()
    {
        // Only serverPosition is set here, and nothing is sent to the other clients. The game's
        // enemy sends its position to them.
        serverPosition = transform.position;
    }
}
