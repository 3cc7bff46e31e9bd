// Stand-in for the game's ship horn cord.
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class ShipAlarmCord : NetworkBehaviour
{
    public bool cordHeld;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HoldCordDown()
    {
        Debug.Log("HOLD horn local client called");
        cordHeld = true;
    }
}
