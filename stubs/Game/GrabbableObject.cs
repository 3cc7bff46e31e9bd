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

    public bool isHeldByEnemy;
    public bool isBeingUsed;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ItemActivate(bool used, bool buttonDown = true)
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
