// Stand-in for the game's zap gun.
using System.Collections;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using UnityEngine;

public class PatcherTool : GrabbableObject
{
    public float gunOverheat;
    public bool isShocking;
    public bool isScanning;
    public GameObject scanTarget;
    public IShockableWithGun shockedTargetScript;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator ScanGun()
    {
        isScanning = true;
        Debug.Log("Scan A");
        yield return null;
        Debug.Log("Scan B");
        if (scanTarget != null)
        {
            IShockableWithGun component = scanTarget.GetComponent<IShockableWithGun>();
            if (component != null)
            {
                Debug.Log("Got shockable transform name : " + component.GetShockableTransform().gameObject.name);
                shockedTargetScript = component;
            }
        }
        yield return null;
        isScanning = false;
        Debug.Log("Zap gun light off!!!");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GunMeetsConditionsToShock(PlayerControllerB playerUsingGun, Vector3 targetPosition, float maxAngle = 80f)
    {
        Vector3 position = base.transform.position;
        Debug.Log(string.Format("Target position: {0}", targetPosition));
        bool blocked = gunOverheat > 2f || Vector3.Distance(position, targetPosition) < 0.7f || Physics.Linecast(position, targetPosition, StartOfRound.Instance.collidersAndRoomMask, QueryTriggerInteraction.Ignore);
        if (blocked)
        {
            Debug.Log(string.Format("Gun not meeting conditions to zap; {0}; {1}; {2}", gunOverheat > 2f, Vector3.Distance(position, targetPosition) < 0.7f, Physics.Linecast(position, targetPosition, StartOfRound.Instance.collidersAndRoomMask, QueryTriggerInteraction.Ignore)));
            return false;
        }
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ItemActivate(bool used, bool buttonDown = true)
    {
        Debug.Log("Use patcher tool");
        if (isShocking)
        {
            Debug.Log("Stop shocking gun");
            isShocking = false;
        }
        else
        {
            Debug.Log("Start scanning gun");
            // Only the flag is set in this stub and ScanGun is never started, unlike the game's
            // zap gun, which starts scanning for a target here.
            isShocking = true;
        }
    }
}
