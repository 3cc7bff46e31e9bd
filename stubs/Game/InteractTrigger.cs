// Stand-in for the game's interact trigger (what the player holds the use key on).
using System.Runtime.CompilerServices;
using UnityEngine;

public class InteractTrigger : MonoBehaviour
{
    public bool specialCharacterAnimation;
    public bool isLadder;
    public bool interactedEarly;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HoldInteractNotFilled()
    {
        Debug.Log(string.Format("{0}; {1}", specialCharacterAnimation, isLadder));
        if (specialCharacterAnimation && !isLadder)
        {
            Debug.Log("Set on interact early");
            interactedEarly = true;
        }
    }
}
