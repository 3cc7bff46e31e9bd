/*
 * Extends a noisemaker with a radio mode. Q toggles the mode, E steps through the clips, and left
 * click plays the chosen clip instead of the base behaviour. Mode and clip index follow one sync
 * pattern: a setter applies the value locally and asks the server to relay it to all other
 * clients. The server also pushes the current values to each newly connected client, and both
 * values persist through SaveSystem under keys built from SaveKey. Each change refreshes the
 * control tips when the local player is holding the item.
 */
using GameNetcodeStuff;
using Unity.Netcode;

namespace com.github.valrovia.SyroRel.MonoBehaviours;

public class RadioNoisemakerProp : AdvancedNoisemakerProp
{
    /// <summary>
    /// Set in EquipItem so DiscardItem can clear the Q/E flag on whoever last equipped the item,
    /// even after playerHeldBy has changed.
    /// </summary>
    public PlayerControllerB PreviousPlayerHeldBy { get; private set; }

    public bool IsRadioMode { get; private set; }

    public int ClipIndex { get; private set; }

    public override void Awake()
    {
        base.Awake();

        // Only the server sets defaults; clients wait for its RPCs.
        if (NetworkUtils.IsServer)
        {
            IsRadioMode = false;
            ClipIndex = 0;
        }
    }

    public override void Start()
    {
        base.Start();

        if (NetworkUtils.IsServer)
        {
            // Broadcasts the current values, which LoadItemSaveData may already have replaced.
            SetIsRadioMode(IsRadioMode);
            SetClipIndex(ClipIndex);
        }
    }

    public override void OnNetworkSpawn()
    {
        if (NetworkUtils.IsServer)
        {
            // Only the server listens for joins. OnNetworkDespawn removes the handler, so a
            // despawned item stops sending to newcomers.
            NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
        }
    }

    public override void OnNetworkDespawn()
    {
        if (NetworkUtils.IsServer)
        {
            NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnected;
        }
    }

    /// <summary>
    /// This method is virtual so subclasses can send their own state to the newcomer after calling
    /// it. The server's own local id is skipped because it already holds the values.
    /// </summary>
    public virtual void OnClientConnected(ulong clientId)
    {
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

        // Targets just the joining client, so the others do not re-apply state they already have.
        SetDataClientRpc(IsRadioMode, ClipIndex, clientRpcParams);
    }

    [ClientRpc]
    private void SetDataClientRpc(bool isRadioMode, int clipIndex, ClientRpcParams clientRpcParams = default)
    {
        SetIsRadioModeOnLocalClient(isRadioMode);
        SetClipIndexOnLocalClient(clipIndex);
        LogInfoExtended($"Received data. (IsRadioMode: {isRadioMode}, ClipIndex: {clipIndex})");
    }

    public override int GetItemDataToSave()
    {
        // Each value gets its own key suffix under this item's SaveKey.
        SaveSystem.SaveData($"{SaveKey}_IsRadioMode", IsRadioMode);
        SaveSystem.SaveData($"{SaveKey}_ClipIndex", ClipIndex);
        LogInfoExtended($"Saved item data. (IsRadioMode: {IsRadioMode}, ClipIndex: {ClipIndex})");
        return base.GetItemDataToSave();
    }

    public override void LoadItemSaveData(int saveData)
    {
        base.LoadItemSaveData(saveData);

        if (!NetworkUtils.IsServer)
        {
            return;
        }

        // Missing keys fall back to normal mode and the first clip.
        IsRadioMode = SaveSystem.LoadData($"{SaveKey}_IsRadioMode", false);
        ClipIndex = SaveSystem.LoadData($"{SaveKey}_ClipIndex", 0);

        LogInfoExtended($"Loaded item data. (IsRadioMode: {IsRadioMode}, ClipIndex: {ClipIndex})");
    }

    public override void EquipItem()
    {
        base.EquipItem();

        PreviousPlayerHeldBy = playerHeldBy;
        // Marks the holder as having a Q/E-usable item equipped; DiscardItem clears the flag
        // again.
        PreviousPlayerHeldBy.equippedUsableItemQE = true;
    }

    /// <summary>
    /// In radio mode the button plays the selected clip through PlaySound. Otherwise the base
    /// noisemaker behaviour runs unchanged.
    /// </summary>
    public override void ItemActivate(bool used, bool buttonDown = true)
    {
        if (!IsRadioMode)
        {
            base.ItemActivate(used, buttonDown);
            return;
        }

        PlaySound(ClipIndex);
    }

    public override void ItemInteractLeftRight(bool right)
    {
        base.ItemInteractLeftRight(right);

        // Right (E) cycles clips, left (Q) toggles radio mode.
        if (right)
        {
            ItemInteractRight();
        }
        else
        {
            ItemInteractLeft();
        }
    }

    public override void DiscardItem()
    {
        if (PreviousPlayerHeldBy != null)
        {
            PreviousPlayerHeldBy.equippedUsableItemQE = false;
        }

        // Reset so a dropped item is not left marked as in use.
        isBeingUsed = false;
        base.DiscardItem();
    }

    private void ItemInteractLeft()
    {
        SetIsRadioMode(!IsRadioMode);
    }

    private void ItemInteractRight()
    {
        // Clip cycling is ignored outside radio mode.
        if (!IsRadioMode)
        {
            return;
        }

        // Wraps past the last clip. With three clips, index 2 becomes 3, which exceeds 2, so it
        // returns to 0.
        var clipIndex = ClipIndex + 1;
        if (clipIndex > NoiseSFX.Length - 1)
        {
            clipIndex = 0;
        }

        SetClipIndex(clipIndex);
    }

    public override void SetControlTipsForItem()
    {
        string[] controlTips;

        if (IsRadioMode)
        {
            // Shows the clip number one-based, so ClipIndex 0 reads as #1.
            controlTips = [
                $"Squeeze #{ClipIndex + 1} : [LMB]",
                "Switch Mode : [Q]",
                "Next Clip : [E]"
            ];
        }
        else
        {
            // The empty third entry keeps the array at three tips, matching the radio-mode layout.
            controlTips = [
                "Squeeze : [LMB]",
                "Switch Mode : [Q]",
                ""
            ];
        }

        HUDManager.Instance.ChangeControlTipMultiple(controlTips, true, itemProperties);
    }

    private void SetIsRadioMode(bool value)
    {
        // The caller applies the value right away. The server RPC relays it to the others, and the
        // sender skips the echo because its id is passed along.
        SetIsRadioModeServerRpc(value);
        SetIsRadioModeOnLocalClient(value);
    }

    [ServerRpc(RequireOwnership = false)]
    private void SetIsRadioModeServerRpc(bool value, ServerRpcParams serverRpcParams = default)
    {
        ulong senderClientId = serverRpcParams.Receive.SenderClientId;
        // Ignores senders that are not in the connected-client list.
        if (!NetworkManager.ConnectedClients.ContainsKey(senderClientId))
        {
            return;
        }

        SetIsRadioModeClientRpc(value, senderClientId);
    }

    [ClientRpc]
    private void SetIsRadioModeClientRpc(bool value, ulong senderClientId)
    {
        if (NetworkUtils.IsLocalClientId(senderClientId))
        {
            return;
        }

        SetIsRadioModeOnLocalClient(value);
    }

    private void SetIsRadioModeOnLocalClient(bool value)
    {
        IsRadioMode = value;

        // Only the holder's own HUD is refreshed; other clients just store the value.
        if (PlayerUtils.IsLocalPlayer(playerHeldBy))
        {
            SetControlTipsForItem();
        }
    }

    private void SetClipIndex(int index)
    {
        // Same relay-plus-local pattern as SetIsRadioMode.
        SetClipIndexServerRpc(index);
        SetClipIndexOnLocalClient(index);
    }

    [ServerRpc(RequireOwnership = false)]
    private void SetClipIndexServerRpc(int index, ServerRpcParams serverRpcParams = default)
    {
        ulong senderClientId = serverRpcParams.Receive.SenderClientId;
        if (!NetworkManager.ConnectedClients.ContainsKey(senderClientId))
        {
            return;
        }

        SetClipIndexClientRpc(index, senderClientId);
    }

    [ClientRpc]
    private void SetClipIndexClientRpc(int index, ulong senderClientId)
    {
        if (NetworkUtils.IsLocalClientId(senderClientId))
        {
            return;
        }

        SetClipIndexOnLocalClient(index);
    }

    private void SetClipIndexOnLocalClient(int index)
    {
        ClipIndex = index;

        if (PlayerUtils.IsLocalPlayer(playerHeldBy))
        {
            SetControlTipsForItem();
        }
    }

    /// <summary>
    /// Prefixes messages with the item name and, when UniqueId is non-zero, the id. UniqueId 42
    /// gives "[name : 42] message", and UniqueId 0 gives "[name] message".
    /// </summary>
    public void LogError(object data)
    {
        var uniqueId = UniqueId != 0 ? $" : {UniqueId}" : string.Empty;
        Plugin.logger.LogError($"[{itemProperties.itemName}{uniqueId}] {data}");
    }

    /// <summary>
    /// Uses the same prefix as LogError but sends it through the plugin's extended info log.
    /// </summary>
    public void LogInfoExtended(object data)
    {
        var uniqueId = UniqueId != 0 ? $" : {UniqueId}" : string.Empty;
        Plugin.Instance.LogInfoExtended($"[{itemProperties.itemName}{uniqueId}] {data}");
    }
}
