// Stand-in for the game's EntranceTeleport: a door between the outside and the facility.
using System.Runtime.CompilerServices;
using UnityEngine;

public class EntranceTeleport : MonoBehaviour
{
    public bool isEntranceToBuilding;
    public int entranceId;
    public Transform entrancePoint;
    public Transform exitPoint;

    /// <summary>Moves the local player through this door to its exit point.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TeleportPlayer()
    {
        var player = GameNetworkManager.Instance.localPlayerController;
        if (exitPoint != null) player.transform.position = exitPoint.position;
        player.isInsideFactory = isEntranceToBuilding;
    }
}
