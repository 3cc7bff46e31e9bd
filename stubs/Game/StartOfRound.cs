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
    public Collider shipBounds;
    public Transform propsContainer;
    public GameObject explosionPrefab;
    public int collidersAndRoomMaskAndDefault = 2305;
    public int collidersRoomMaskDefaultAndPlayers = 2313;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        Instance = this;
        allItemsList ??= ScriptableObject.CreateInstance<AllItemsList>();
        unlockablesList ??= ScriptableObject.CreateInstance<UnlockablesList>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
    }

    /// <summary>The ship takes off: the round ends.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShipLeave()
    {
        shipIsLeaving = true;
        shipHasLanded = false;
        inShipPhase = true;
    }
}
