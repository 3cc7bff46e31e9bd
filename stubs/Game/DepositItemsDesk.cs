// Stand-in for the game's company desk, which takes the items put on its counter.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class DepositItemsDesk : NetworkBehaviour
{
    public bool doorOpen;
    public List<GrabbableObject> itemsOnCounter = new List<GrabbableObject>();
    private float grabObjectsTimer;
    private float waitingWithDoorOpenTimer;

    /// <summary>
    /// The timers only grow here, whereas the game's desk goes on to take the items or shut its
    /// door.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        if (!doorOpen) return;
        if (itemsOnCounter.Count > 0)
        {
            grabObjectsTimer += Time.deltaTime;
            Debug.Log(string.Format("Desk: Waiting to grab the items on the desk; {0}", grabObjectsTimer));
        }
        else
        {
            waitingWithDoorOpenTimer += Time.deltaTime;
            Debug.Log(string.Format("Desk: no objects on counter, waiting with door open; {0}", waitingWithDoorOpenTimer));
        }
    }
}
