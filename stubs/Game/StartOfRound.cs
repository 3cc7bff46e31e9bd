// Stand-in for the game's StartOfRound: the ship's round state, its players and the map seed.
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

public class StartOfRound : NetworkBehaviour
{
    public static StartOfRound Instance { get; private set; }

    public int randomMapSeed;
    public PlayerControllerB[] allPlayerScripts = new PlayerControllerB[0];
    public GameObject[] allPlayerObjects = new GameObject[0];
    public PlayerControllerB localPlayerController;
    public SelectableLevel currentLevel;
    public int currentLevelID;
    public SelectableLevel[] levels = new SelectableLevel[0];
    public bool inShipPhase = true;
    public bool shipHasLanded;
    public bool shipIsLeaving;
    public bool allPlayersDead;
    public int connectedPlayersAmount;
    public Transform elevatorTransform;
    public AllItemsList allItemsList;
    public UnlockablesList unlockablesList;
    public int collidersAndRoomMaskAndDefault = 1 << 0 | 1 << 8 | 1 << 11;
    public FootstepSurface[] footstepSurfaces = new FootstepSurface[0];
    public Collider shipBounds;
    public Transform propsContainer;
    public GameObject explosionPrefab;
    public int collidersRoomMaskDefaultAndPlayers = 2313;
    /// <summary>The ship's magnet lever: its InteractTrigger turns the magnet on or off.</summary>
    public GameObject magnetLever;
    public bool magnetOn;
    public System.Collections.Generic.List<ulong> fullyLoadedPlayers = new System.Collections.Generic.List<ulong>();
    public EndOfGameStats gameStats = new EndOfGameStats();
    public Dissonance.DissonanceComms voiceChatModule;
    public float averageVoiceAmplitude = 0.25f;
    public float playerLookMagnitudeThisFrame;
    public float timeAtMakingLastPersonalMovement;
    public float fearLevel;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        Instance = this;
        allItemsList ??= ScriptableObject.CreateInstance<AllItemsList>();
        unlockablesList ??= ScriptableObject.CreateInstance<UnlockablesList>();
        voiceChatModule ??= gameObject.AddComponent<Dissonance.DissonanceComms>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
    }

    /// <summary>A bought unlockable: the ship places its prefab and spawns it on the network.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SpawnUnlockable(int unlockableIndex)
    {
        var unlockable = unlockablesList.unlockables[unlockableIndex];
        unlockable.hasBeenUnlockedByPlayer = true;
        if (!unlockable.spawnPrefab || unlockable.prefabObject == null) return;
        var go = Instantiate(unlockable.prefabObject, elevatorTransform != null ? elevatorTransform.position : Vector3.zero, Quaternion.identity);
        go.GetComponent<NetworkObject>()?.Spawn();
    }

    /// <summary>The ship takes off: the round ends.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShipLeave()
    {
        shipIsLeaving = true;
        shipHasLanded = false;
        inShipPhase = true;
    }

    /// <summary>The ship has left the moon and is back in orbit.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShipHasLeft()
    {
        shipIsLeaving = false;
    }
    public int collidersAndRoomMask = 2816;
}
