// Stand-in for the game's hoarding bug enemy, which carries items to its nest.
using System.Runtime.CompilerServices;
using UnityEngine;

public class HoarderBugAI : EnemyAI
{
    public GameObject targetItem;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetGoTowardsTargetObject(GameObject foundObject)
    {
        GrabbableObject item = foundObject.GetComponent<GrabbableObject>();
        if (item != null && !item.isHeld)
        {
            targetItem = foundObject;
            Debug.Log(base.gameObject.name + ": Setting target object and going towards it.");
        }
        else
        {
            targetItem = null;
            Debug.Log(base.gameObject.name + ": i found an object but cannot reach it (or it has been taken by another bug): " + foundObject.name);
        }
    }
}
