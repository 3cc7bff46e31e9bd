// Stand-in for the game's flashlight.
using System.Runtime.CompilerServices;
using UnityEngine;

public class FlashlightItem : GrabbableObject
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SwitchFlashlight(bool on)
    {
        // Only isBeingUsed changes here, unlike the game's flashlight, which also turns its light
        // on or off.
        isBeingUsed = on;
        Debug.Log(string.Format("Flashlight click. playerheldby null?: {0}", playerHeldBy != null));
        Debug.Log(string.Format("Flashlight being disabled or enabled: {0}", on));
    }
}
