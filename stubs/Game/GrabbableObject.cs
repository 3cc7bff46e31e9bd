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
    public bool isBeingUsed;
    public MeshRenderer mainObjectRenderer;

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

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetScrapValue(int setValueTo)
    {
        scrapValue = setValueTo;
    }

    public bool isHeldByEnemy;

    /// <summary>A player picked the item up: playerHeldBy and isHeld are set before.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void GrabItem()
    {
    }

    /// <summary>The item is taken in hand: out of the pocket, its control tips on the holder's HUD.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void EquipItem()
    {
        isPocketed = false;
        if (playerHeldBy != null && playerHeldBy == StartOfRound.Instance?.localPlayerController) SetControlTipsForItem();
    }

    /// <summary>The holder switched to another slot: the item goes into the pocket.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void PocketItem()
    {
        isPocketed = true;
    }

    /// <summary>The holder dropped the item.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void DiscardItem()
    {
        isHeld = false;
        isPocketed = false;
        playerHeldBy = null;
    }

    /// <summary>The holder used the item (LMB).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ItemActivate(bool used, bool buttonDown = true)
    {
    }

    /// <summary>The holder pressed Q (left) or E (right), reaching an item that takes them.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ItemInteractLeftRight(bool right)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void SetControlTipsForItem()
    {
    }

    /// <summary>The number kept for this item in the game's save.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual int GetItemDataToSave()
    {
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void LoadItemSaveData(int saveData)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnableItemMeshes(bool enable)
    {
        MeshRenderer[] meshes = base.gameObject.GetComponentsInChildren<MeshRenderer>();
        SkinnedMeshRenderer[] skinnedMeshes = base.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        int i;
        int j;
        for (i = 0; i < meshes.Length; i++)
        {
            meshes[i].enabled = enable;
        }
        for (j = 0; j < skinnedMeshes.Length; j++)
        {
            skinnedMeshes[j].enabled = enable;
            Debug.Log("DISABLING/ENABLING SKINNEDMESH: " + skinnedMeshes[j].gameObject.name);
        }
    }

    [ClientRpc]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ActivateItemClientRpc(bool onOff, bool buttonDown = true)
    {
        Debug.Log(string.Format("Is being used set to {0} by RPC", onOff));
        isBeingUsed = onOff;
        ItemActivate(onOff, buttonDown);
    }
}
