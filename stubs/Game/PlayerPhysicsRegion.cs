// Stand-in for the game's physics region (a moving floor that carries the players on it).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using UnityEngine;

public class PlayerPhysicsRegion : MonoBehaviour
{
    public bool disablePhysicsRegion;
    public List<PlayerControllerB> playersInRegion = new List<PlayerControllerB>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnTriggerStay(Collider other)
    {
        GameObject otherObject = other.gameObject;
        if (disablePhysicsRegion || otherObject == null) return;
        PlayerControllerB component = otherObject.GetComponent<PlayerControllerB>();
        if (component == null) return;
        Debug.Log(string.Format("Got player in physics region: {0}", component));
        if (!playersInRegion.Contains(component)) playersInRegion.Add(component);
    }
}
