// Stand-in for the game's item dropship.
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class ItemDropship : NetworkBehaviour
{
    public bool deliveringVehicle;
    public bool untetheredVehicle;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        if (deliveringVehicle && !untetheredVehicle)
        {
            Debug.Log("Setting position of ropes");
        }
    }
}
