// Stand-in for the game's placeable surfaces (counters, shelves): a player puts the item in hand down on them.
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

public class PlaceableObjectsSurface : NetworkBehaviour
{
    public NetworkObject parentTo;

    /// <summary>The player's held item leaves the hand and goes under the surface's parentTo (else the surface).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlaceObject(PlayerControllerB playerWhoTriggered)
    {
        var held = playerWhoTriggered.currentlyHeldObjectServer;
        if (held == null) return;
        playerWhoTriggered.currentlyHeldObjectServer = null;
        held.isHeld = false;
        held.playerHeldBy = null;
        held.transform.SetParent(parentTo != null ? parentTo.transform : transform, true);
    }
}
