/*
 * Implements a holdable plush that, when used, plays a random sound for everyone and spawns one of
 * its configured prefabs near the holder. Use starts on the holder's own client in ItemActivate,
 * which checks round state and a cooldown and then asks the server to play a sound and spawn. The
 * server resolves the prefab: enemies go through the round manager, networked objects are spawned
 * by the host, and plain objects are sent to every client to instantiate locally. Players whose
 * playerSteamId is in a fixed set skip the round and cooldown checks, and some of them get a
 * larger search radius or a batch of spawns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using BepInEx.Logging;
using GameNetcodeStuff;
using SolidLib;
using SolidLib.Components.Sound;
using static SolidLib.Registry.Registries;
using Surfaced.Patches;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.AI;
using UnityEngine.Rendering;
using static UnityEngine.Object;

namespace Surfaced
{
    public class RalvaviaPlush : GrabbableObject
    {
        /// <summary>
        /// Index order matters: the server and every client look up a prefab by its position in
        /// this list, so all copies must hold the same order.
        /// </summary>
        public List<GameObject> PrefabsToSpawn = [];
        public AudioSource AudioSource;
        public List<AudioClip> AudioClips = [];
        public float Cooldown;

        private float cooldownTimer;
        /// <summary>
        /// Each client seeds its own generator from the round's map seed in Start, and sound clips
        /// are picked with whichever generator runs the client RPC.
        /// </summary>
        private System.Random random;

        private int bigBerthaIndex = 2;

        [NonSerialized]
        public static List<NetworkObject> spawnedPrefabs = [];

        public override void Start()
        {
            base.Start();
            random = new System.Random(StartOfRound.Instance.randomMapSeed + 23);
            // Starting at the full cooldown means a player outside the fixed set cannot use the
            // plush until Cooldown seconds after it loads.
            cooldownTimer = Cooldown;
        }

        public override void Update()
        {
            base.Update();

            if (cooldownTimer > 0)
            {
                // The timer can drop slightly below zero; callers only test whether it is above
                // zero.
                cooldownTimer -= Time.deltaTime;
            }
        }

        public override void ItemActivate(bool used, bool buttonDown = true)
        {
            base.ItemActivate(used, buttonDown);

            // Only the holder's own client sends the RPCs, so one use makes one request rather
            // than one per client.
            if (playerHeldBy != GameNetworkManager.Instance.localPlayerController)
            {
                return;
            }

            if (playerHeldBy.playerSteamId != 76561199094139351 && playerHeldBy.playerSteamId != 76561198086325047 && playerHeldBy.playerSteamId != 76561198984467725 && playerHeldBy.playerSteamId != 76561198164429786 && playerHeldBy.playerSteamId != 76561198298676562 && playerHeldBy.playerSteamId != 76561198298676562 && playerHeldBy.playerSteamId != 76561198077184650 && playerHeldBy.playerSteamId != 76561198298343090 && playerHeldBy.playerSteamId != 76561198399127090)
            {
                // Blocks use while in orbit, before landing, while leaving, during cooldown, or
                // while the player is airborne.
                if (StartOfRound.Instance.inShipPhase || !StartOfRound.Instance.shipHasLanded || StartOfRound.Instance.shipIsLeaving || this.cooldownTimer > 0 || !GameNetworkManager.Instance.localPlayerController.thisController.isGrounded)
                {
                    return;
                }
            }

            if (playerHeldBy.playerSteamId == 76561198164429786)
            {
                Plugin.Logger.LogInfo("Ralvavia spawning big berthas");
                // Sends ten sound requests and ten spawn requests for the same prefab index, and
                // leaves the cooldown at zero.
                for (int x = 0; x < 10; x++)
                {
                    PlaySoundServerRpc();
                    SpawnPrefabServerRpc(bigBerthaIndex);
                }

                cooldownTimer = 0;
                return;
            }

            // An empty list does nothing and leaves the cooldown as it was.
            if (PrefabsToSpawn.Count > 0)
            {
                int objectToSpawnIndex = random.Next(0, PrefabsToSpawn.Count);

                PlaySoundServerRpc();
                SpawnPrefabServerRpc(objectToSpawnIndex);

                cooldownTimer = Cooldown;
            }
        }

        /// <summary>
        /// Ownership is not required, so the holder's client can call this on an item it does not
        /// own.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void SpawnPrefabServerRpc(int gameObjectToSpawnIndex)
        {
            // Rejects any index outside the list, because the value comes from a client.
            if (gameObjectToSpawnIndex < 0 || gameObjectToSpawnIndex >= PrefabsToSpawn.Count)
            {
                return;
            }

            GameObject gameObjectToSpawn = PrefabsToSpawn[gameObjectToSpawnIndex];
            NetworkObject networkObject = gameObjectToSpawn.GetComponent<NetworkObject>();
            EnemyAI enemyAI = gameObjectToSpawn.GetComponent<EnemyAI>();

            var pos = playerHeldBy.transform.position;

            if (enemyAI != null)
            {
                // Moves the spawn point to the nearest NavMesh spot within 5 units; if none is
                // found, the enemy spawns at the holder's exact position.
                if (NavMesh.SamplePosition(playerHeldBy.transform.position, out NavMeshHit hit, 5f, NavMesh.AllAreas))
                {
                    pos = hit.position;
                }

                RoundManager.Instance.SpawnEnemyGameObject(pos, 0, -1, enemyAI.enemyType);
            }
            else
            {
                // Non-enemy prefabs search 5 units, or 20 (5 × 4) for two specific playerSteamId
                // values.
                if (NavMesh.SamplePosition(playerHeldBy.transform.position, out NavMeshHit hit, 5f * ((playerHeldBy.playerSteamId == 76561198298676562 || playerHeldBy.playerSteamId == 76561198164429786) ? 4f : 1), NavMesh.AllAreas))
                {
                    pos = hit.position;
                }

                if (networkObject != null)
                {
                    // Only the host instantiates and spawns network objects, which then replicate
                    // to clients.
                    if (!IsHost)
                    {
                        return;
                    }

                    var spawnedObject = Instantiate(gameObjectToSpawn, pos, Quaternion.identity);
                    spawnedObject.GetComponent<NetworkObject>().Spawn();

                    spawnedPrefabs.Add(spawnedObject.GetComponent<NetworkObject>());
                }
                else
                {
                    // Prefabs without a NetworkObject cannot replicate, so each client builds its
                    // own local copy at the server-chosen position.
                    InstantiateObjectForEveryoneClientRpc(gameObjectToSpawnIndex, pos);
                }
            }
        }

        [ClientRpc]
        private void InstantiateObjectForEveryoneClientRpc(int gameObjectIndex, Vector3 position)
        {
            if (gameObjectIndex < 0 || gameObjectIndex >= PrefabsToSpawn.Count)
            {
                return;
            }

            Instantiate(PrefabsToSpawn[gameObjectIndex], position, Quaternion.identity, StartOfRound.Instance.propsContainer);
        }

        [ServerRpc(RequireOwnership = false)]
        private void PlaySoundServerRpc()
        {
            // Relays through the server so the sound plays on every client, not only the caller's.
            PlaySoundClientRpc();
        }

        [ClientRpc]
        private void PlaySoundClientRpc()
        {
            AudioSource.PlayOneShot(AudioClips[random.Next(0, AudioClips.Count)]);
        }
    }
}
