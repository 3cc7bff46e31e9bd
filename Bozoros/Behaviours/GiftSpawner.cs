/*
 * Spawns a networked gift box at each prefab-set spot once the level has generated, then gives
 * each box a material and scan label and, on the host, rolls its contents. Awake registers the
 * instance with the gift-opening patch, seeds the shared static Random from the map seed and
 * disables the component; the level-generated event re-enables it, which runs OnEnable. The host
 * spawns each box and sends it through a client RPC whose coroutine waits for the reference to
 * resolve before editing the box. OpenCoal reskins an already spawned cup item as coal.
 */
namespace Bozoros.Behaviours;

using System;
using System.Collections;
using System.Collections.Generic;

using LethalLevelLoader;

using Unity.Netcode;

using UnityEngine;

[System.Serializable]
public class GiftSpawner : NetworkBehaviour
{
    // Set in prefab
    public List<Transform> spawnLocations = new List<Transform>();
    public List<Material> giftMaterials = new List<Material>();
    public float chanceForCoal = 0F;
    public Mesh coalMesh;
    public Material coalMaterial;

    // Static
    public static System.Random Random { get; private set; }
    private static GameObject? _vanillaGiftbox;
    /// <summary>
    /// Looked up lazily by item id and cached; if nothing matches it stays null and the search
    /// repeats on the next read.
    /// </summary>
    public static GameObject? VanillaGiftbox {
        get {
            if (_vanillaGiftbox == null) VanillaGiftbox = OriginalContent.Items.Find(item => item.itemId == 152767)?.spawnPrefab;
            return _vanillaGiftbox;
        }
        private set => _vanillaGiftbox = value;
    }
    private static GameObject? _coalPrefab;
    public static GameObject? CoalPrefab {
        get {
            // Matched by exact ordinal name, so any case or spacing difference finds nothing.
            if (_coalPrefab == null) CoalPrefab = OriginalContent.Items.Find(item => string.CompareOrdinal(item.itemName, "Plastic cup") == 0)?.spawnPrefab;
            return _coalPrefab;
        }
        private set => _coalPrefab = value;
    }

    private void Awake() {
        Patches.OpenGiftPatch.GiftSpawnerInstance = this;

        Random = new System.Random(StartOfRound.Instance.randomMapSeed + 28);
        // The bee swarms on this moon nest at the gift spots, one swarm per spot.
        Patches.PopcornNestPatch.AvailableLocations = new List<Transform>(spawnLocations);
        Patches.PopcornNestPatch.Random = new System.Random(StartOfRound.Instance.randomMapSeed + 29);
        // Disabled so OnEnable cannot spawn gifts before the level exists; re-enabling after
        // generation is what runs the spawn.
        this.enabled = false;
        Patches.LoadPatch.OnFinishGeneratingLevelPost += EnableOnLevelGenerated;
    }

    // The gifts are spawned once the level has generated; the static event is left at once.
    private void EnableOnLevelGenerated() {
        Patches.LoadPatch.OnFinishGeneratingLevelPost -= EnableOnLevelGenerated;
        // Unity's truthiness check skips the re-enable if this component was destroyed before
        // generation finished.
        if (this) this.enabled = true;
    }

    // For host
    private void OnEnable() {
        if (!IsHost || VanillaGiftbox == null) return;

        foreach (Transform spawnLocation in spawnLocations) {
            // A box without both GiftBoxItem and NetworkObject is left as a local object and never
            // network-spawned.
            GameObject giftbox = Instantiate(VanillaGiftbox, spawnLocation.position, spawnLocation.rotation, RoundManager.Instance.mapPropsContainer.transform);
            // Check if the gift has the required components
            if (giftbox.TryGetComponent(out GiftBoxItem gift) && gift.TryGetComponent(out NetworkObject networkObject)) {
                networkObject.Spawn();
                // -1 tells clients to keep the prefab material; it is sent only when Random has
                // not been created.
                ReplaceGiftClientRpc(networkObject, (Random?.Next(0, giftMaterials.Count) ?? -1));
            }
        }
    }

    [ClientRpc]
    public void ReplaceGiftClientRpc(NetworkObjectReference giftReference, int variant) {
        StartCoroutine(ReplaceGiftOnSpawn(giftReference, variant));
    }

    private IEnumerator ReplaceGiftOnSpawn(NetworkObjectReference giftReference, int variant) {
        float startTime = Time.realtimeSinceStartup;
        NetworkObject giftNetworkObject;
        // Polls every 0.03 seconds for up to 8 seconds of real time, since a client may run the
        // RPC before the spawned object exists locally.
        while (!giftReference.TryGet(out giftNetworkObject) && (Time.realtimeSinceStartup - startTime < 8F)) {
            yield return new WaitForSeconds(0.03F);
        }

        yield return new WaitForEndOfFrame();

        // Check if the gift has the required components
        if (giftNetworkObject.TryGetComponent(out GiftBoxItem gift)) {
            if (gift.TryGetComponent(out MeshRenderer giftRenderer)) {
                if (variant > -1) giftRenderer.material = giftMaterials[variant];
            }

            if (gift.transform.GetChild(0).TryGetComponent(out ScanNodeProperties scanNode)) {
                scanNode.nodeType = 0;
                scanNode.headerText = "Gift from Santa";
                scanNode.subText = "Value: ???";
                scanNode.minRange = 0;
                scanNode.maxRange = 40;
                scanNode.requiresLineOfSight = false;
            }

            // Only the host picks contents, and each roll draws from the shared Random.
            if (!IsHost || Random is null) yield break;

            // The prefab's chanceForCoal (0.2 is one box in five) fills the box with coal worth 1.
            if (Random.NextDouble() < chanceForCoal) {
                gift.objectInPresent = CoalPrefab;
                gift.objectInPresentItem = CoalPrefab?.GetComponent<GrabbableObject>()?.itemProperties;
                gift.objectInPresentValue = 1;
            } else {
                int randomScrap = Random.Next(0, RoundManager.Instance.currentLevel.spawnableScrap.Count);

                gift.objectInPresentItem = RoundManager.Instance.currentLevel.spawnableScrap[randomScrap].spawnableItem;
                gift.objectInPresent = gift.objectInPresentItem.spawnPrefab;
                // Next excludes its upper bound, so the roll lies from minValue + 25 to maxValue +
                // 34, then is scaled and truncated: with 10, 50 and a multiplier of 0.4, a roll of
                // 60 gives 24.
                gift.objectInPresentValue = (int)(Random.Next(gift.objectInPresentItem.minValue + 25, gift.objectInPresentItem.maxValue + 35) * RoundManager.Instance.scrapValueMultiplier);
            }
        }
    }

    // Turn the gift into coal
    public void OpenCoal(NetworkObjectReference itemReference) {
        StartCoroutine(ReplaceCoalOnSpawn(itemReference));
    }

    private IEnumerator ReplaceCoalOnSpawn(NetworkObjectReference itemReference) {
        float startTime = Time.realtimeSinceStartup;
        NetworkObject itemNetworkObject;
        while (!itemReference.TryGet(out itemNetworkObject) && (Time.realtimeSinceStartup - startTime < 8F)) {
            yield return new WaitForSeconds(0.03F);
        }

        yield return new WaitForEndOfFrame();

        // Check if the object has the required components
        if (itemNetworkObject.TryGetComponent(out GrabbableObject grabbableObject) && string.CompareOrdinal(grabbableObject.itemProperties.itemName, "Plastic cup") == 0) {
            if (grabbableObject.TryGetComponent(out MeshFilter mesh) && grabbableObject.TryGetComponent(out MeshRenderer model)) {
                if (grabbableObject.transform.GetChild(0)?.TryGetComponent(out ScanNodeProperties scanNode) ?? false) {
                    scanNode.headerText = "Coal";
                }

                // Only the local mesh and material change; nothing here is sent over the network.
                mesh.mesh = coalMesh;
                model.material = coalMaterial;
            }
        }
    }
}
