// Stand-in for the game's GiftBoxItem: a gift that opens into the object it holds, worth its present value.
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class GiftBoxItem : GrabbableObject
{
    public GameObject objectInPresent;
    public Item objectInPresentItem;
    public int objectInPresentValue;

    /// <summary>The gift is opened on the server: what it holds is spawned with its value, then every client is told.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OpenGiftBoxServerRpc()
    {
        if (objectInPresent == null) return;
        var present = Instantiate(objectInPresent, transform.position, Quaternion.identity);
        var grabbable = present.GetComponent<GrabbableObject>();
        if (grabbable != null)
        {
            grabbable.itemProperties ??= objectInPresentItem;
            grabbable.SetScrapValue(objectInPresentValue);
        }
        var networkObject = present.GetComponent<NetworkObject>();
        networkObject.Spawn();
        OpenGiftBoxClientRpc(networkObject, objectInPresentValue, transform.position);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OpenGiftBoxClientRpc(NetworkObjectReference netObjectRef, int presentValue, Vector3 startFallingPos)
    {
        gameObject.SetActive(false);
    }
}
