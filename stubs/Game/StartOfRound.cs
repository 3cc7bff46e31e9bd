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
    public EndOfGameStats gameStats = new EndOfGameStats();
    public Dissonance.DissonanceComms voiceChatModule;
    public float averageVoiceAmplitude = 0.25f;
    public float playerLookMagnitudeThisFrame;
    public float timeAtMakingLastPersonalMovement;
    public float fearLevel;
    public int collidersAndRoomMask = 2816;
    public int collidersAndRoomMaskAndDefault = 2817;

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

    /// <summary>The ship takes off: the round ends.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShipLeave()
    {
        shipIsLeaving = true;
        shipHasLanded = false;
        inShipPhase = true;
    }
}
