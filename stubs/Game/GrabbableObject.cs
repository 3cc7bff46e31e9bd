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
    public virtual void LateUpdate()
    {
    }

    /// <summary>The holder picked this item up into their hands.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void EquipItem()
    {
    }

    /// <summary>The holder used the item (left click).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ItemActivate(bool used, bool buttonDown = true)
    {
    }

    /// <summary>The holder pressed Q (left) or E (right).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ItemInteractLeftRight(bool right)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetScrapValue(int setValueTo)
    {
        scrapValue = setValueTo;
    }
}
