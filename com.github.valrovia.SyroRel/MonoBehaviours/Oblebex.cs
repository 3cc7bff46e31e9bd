/*
 * Gives a radio noisemaker one of several interchangeable models and keeps the chosen model index
 * in step across host, clients and saves. The server picks the index at random or loads it, then
 * Start pushes it out through a server RPC that relays it to the other clients. Clients that join
 * later receive the index through a client RPC sent only to them. Every path that changes the
 * index or the held state ends in UpdateModel, which shows only the selected model.
 */
using GameNetcodeStuff;
using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace com.github.valrovia.SyroRel.MonoBehaviours;

public class Oblebex : RadioNoisemakerProp
{
    /// <summary>
    /// Zero-based position in Variants. Only the server chooses it; clients learn it from RPCs.
    /// </summary>
    public int VariantIndex { get; private set; }

    [Space(20f)]
    [Header("Oblebex")]
    [Space(5f)]
    public List<OblebexVariantData> Variants = new();

    public override void Awake()
    {
        base.Awake();

        if (NetworkUtils.IsServer)
        {
            // If LoadItemSaveData later runs on the server, it replaces this random pick.
            VariantIndex = GetRandomVariantIndex();
        }
    }

    public override void Start()
    {
        base.Start();

        if (NetworkUtils.IsServer)
        {
            // Sends the index to the other clients and also applies it locally, so the server's
            // own model is updated too.
            SetVariantIndex(VariantIndex);
        }
    }

    public override void OnClientConnected(ulong clientId)
    {
        base.OnClientConnected(clientId);

        // The server's own id is skipped. Any other newcomer gets the current index sent to it
        // alone, next to the radio state the base call above already sent.
        if (NetworkUtils.IsLocalClientId(clientId))
        {
            return;
        }

        ClientRpcParams clientRpcParams = new ClientRpcParams
        {
            Send = new ClientRpcSendParams
            {
                TargetClientIds = new ulong[] { clientId }
            }
        };

        SetDataClientRpc(VariantIndex, clientRpcParams);
    }

    [ClientRpc]
    private void SetDataClientRpc(int variantIndex, ClientRpcParams clientRpcParams = default)
    {
        SetVariantIndexOnLocalClient(variantIndex);
        LogInfoExtended($"Received data. (VariantIndex: {variantIndex})");
    }

    public override int GetItemDataToSave()
    {
        // The key is derived from SaveKey, so each item keeps its own variant. The returned int is
        // whatever the base class produces.
        SaveSystem.SaveData($"{SaveKey}_VariantIndex", VariantIndex);
        LogInfoExtended($"Saved item data. (VariantIndex: {VariantIndex})");
        return base.GetItemDataToSave();
    }

    public override void LoadItemSaveData(int saveData)
    {
        base.LoadItemSaveData(saveData);

        if (!NetworkUtils.IsServer)
        {
            return;
        }

        // Falls back to a fresh random pick when nothing was saved under this key.
        VariantIndex = SaveSystem.LoadData($"{SaveKey}_VariantIndex", GetRandomVariantIndex());

        LogInfoExtended($"Loaded item data. (VariantIndex: {VariantIndex})");
    }

    /// <summary>
    /// Grabbing, equipping, pocketing and discarding can hide or reveal renderers, so each of these
    /// overrides refreshes the model after the base behaviour runs.
    /// </summary>
    public override void GrabItem()
    {
        base.GrabItem();
        UpdateModel();
    }

    public override void EquipItem()
    {
        base.EquipItem();
        UpdateModel();
    }

    public override void PocketItem()
    {
        base.PocketItem();
        UpdateModel();
    }

    public override void DiscardItem()
    {
        base.DiscardItem();
        UpdateModel();
    }

    private void SetVariantIndex(int index)
    {
        SetVariantIndexServerRpc(index);
        SetVariantIndexOnLocalClient(index);
    }

    [ServerRpc(RequireOwnership = false)]
    private void SetVariantIndexServerRpc(int index, ServerRpcParams serverRpcParams = default)
    {
        ulong senderClientId = serverRpcParams.Receive.SenderClientId;
        // Requests from ids that are not in the connected-client list are dropped.
        if (!NetworkManager.ConnectedClients.ContainsKey(senderClientId))
        {
            return;
        }

        // The sender id is passed along so that client can skip the echo, since it already applied
        // the value in SetVariantIndex.
        SetVariantIndexClientRpc(index, senderClientId);
    }

    [ClientRpc]
    private void SetVariantIndexClientRpc(int index, ulong senderClientId)
    {
        if (NetworkUtils.IsLocalClientId(senderClientId))
        {
            return;
        }

        SetVariantIndexOnLocalClient(index);
    }

    private void SetVariantIndexOnLocalClient(int index)
    {
        VariantIndex = index;
        UpdateModel();
    }

    private int GetRandomVariantIndex()
    {
        // The integer Range excludes the upper bound, so with three variants this yields 0, 1 or
        // 2.
        return UnityEngine.Random.Range(0, Variants.Count);
    }

    /// <summary>
    /// Example: with VariantIndex 1 of three variants, model 1 is activated and its renderers
    /// enabled, while models 0 and 2 are deactivated and their renderers disabled. While pocketed,
    /// every renderer is disabled but model 1 stays active, so the item is hidden and still keeps
    /// its selection.
    /// </summary>
    private void UpdateModel()
    {
        for (var i = 0; i < Variants.Count; i++)
        {
            bool active = i == VariantIndex;
            Variants[i].ModelObject.SetActive(active);

            // Passing true also reaches renderers under models that were just deactivated.
            Renderer[] renderers = Variants[i].ModelObject.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer renderer in renderers)
            {
                if (isPocketed)
                {
                    renderer.enabled = false;
                    continue;
                }

                renderer.enabled = active;
            }
        }
    }
}

[Serializable]
public class OblebexVariantData
{
    public GameObject ModelObject;
}
