// Stand-in for the game's grabbable items (scrap and tools).
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class GrabbableObject : NetworkBehaviour
{
    public Item itemProperties;
    public int scrapValue;
    public bool isHeld;
    public bool isPocketed;
    public bool isInShipRoom;
    public bool isInFactory = true;
    public bool grabbable = true;
    public GameNetcodeStuff.PlayerControllerB playerHeldBy;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Start()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Update()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetScrapValue(int setValueTo)
    {
        scrapValue = setValueTo;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void GrabItem()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void EquipItem()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void PocketItem()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void DiscardItem()
    {
    }
}
