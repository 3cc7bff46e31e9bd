// Stand-in for the game's GameNetworkManager: the session's network start.
using System.Runtime.CompilerServices;
using UnityEngine;

public class GameNetworkManager : MonoBehaviour
{
    public static GameNetworkManager Instance { get; private set; }

    public bool isHostingGame;
    public int connectedPlayers;
    public int gameVersionNum = 1;
    public string currentSaveFileName = "LCSaveFile1";
    public GameNetcodeStuff.PlayerControllerB localPlayerController => StartOfRound.Instance?.localPlayerController;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        Instance = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
    }
}

