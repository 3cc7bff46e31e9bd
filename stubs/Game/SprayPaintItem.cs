// Stand-in for the game's spray can (spray paint or weed killer).
using System.Runtime.CompilerServices;

public class SprayPaintItem : GrabbableObject
{
    public bool isWeedKillerSprayBottle;
    public bool isSpraying;
    public float sprayCanTank = 1f;

    /// <summary>While spraying, the tank empties.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LateUpdate()
    {
        if (isSpraying) sprayCanTank = UnityEngine.Mathf.Max(0f, sprayCanTank - UnityEngine.Time.deltaTime / 25f);
    }
}
