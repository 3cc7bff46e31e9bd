// Stand-in for the game's spray can (spray paint and weed killer).
using System.Runtime.CompilerServices;
using UnityEngine;

public class SprayPaintItem : GrabbableObject
{
    public bool isWeedKillerSprayBottle;
    public float sprayCanTank = 1f;
    public bool isSpraying;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LateUpdate()
    {
        if (isSpraying)
        {
            sprayCanTank = Mathf.Max(sprayCanTank - Time.deltaTime / 25f, 0f);
            Debug.Log("Spraying, depleting tank");
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ItemActivate(bool used, bool buttonDown = true)
    {
        if (buttonDown)
        {
            Debug.Log("Start using spray");
            if (sprayCanTank <= 0f)
            {
                Debug.Log("Spray empty");
                return;
            }
            Debug.Log("Spray not empty");
            isSpraying = true;
        }
        else
        {
            Debug.Log("Stop using spray");
            isSpraying = false;
        }
    }
}
