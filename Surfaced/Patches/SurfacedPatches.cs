/*
 * Registers three On hooks through Init. After a round unloads, one hook despawns and forgets the
 * tracked RalvaviaPlush objects. Another grows an UrchinAI by 5 scale units per second while a
 * held weed killer bottle sprays it. The third ends a horse launch when the launched player lands,
 * resetting gravity and applying fall damage. playersBeingLaunched is the shared state between
 * horses and that landing hook.
 */
using System.Collections.Generic;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

namespace Surfaced.Patches {
    public static class SurfacedPatches {

        public static void Init() {
            // Each hook is active only after Init runs; calling Init twice would subscribe each
            // handler twice.
            On.GameNetcodeStuff.PlayerControllerB.PlayerHitGroundEffects += PlayerControllerB_PlayerHitGroundEffects;
            On.SprayPaintItem.LateUpdate += OnSprayPaintItem_LateUpdate;
            On.RoundManager.UnloadSceneObjectsEarly += OnRoundManager_UnloadSceneObjectsEarly;
        }

        private static void OnRoundManager_UnloadSceneObjectsEarly(On.RoundManager.orig_UnloadSceneObjectsEarly orig, RoundManager self) {
            // The original unload runs first. Null entries in the list are skipped, and clearing
            // the list afterwards means the next round starts with no tracked plush objects.
            orig(self);

            foreach (var item in RalvaviaPlush.spawnedPrefabs) {
                item?.Despawn(true);
            }
            RalvaviaPlush.spawnedPrefabs.Clear();
        }

        private static void OnSprayPaintItem_LateUpdate(On.SprayPaintItem.orig_LateUpdate orig, SprayPaintItem self) {
            orig(self);


            if (self.playerHeldBy != null) {
                if (self.isSpraying && self.isWeedKillerSprayBottle) {
                    // The ray starts 0.7 units behind the camera, so enemy colliders that are
                    // right at or around the camera are still crossed; Unity's raycasts do not
                    // report colliders the ray begins inside.
                    Vector3 posToSpray = self.playerHeldBy.gameplayCamera.transform.position - self.playerHeldBy.gameplayCamera.transform.forward * 0.7f;
                    // The bit mask limits the cast to the Enemies layer. If no layer has that
                    // name, NameToLayer returns -1.
                    int mask = 1 << LayerMask.NameToLayer("Enemies");
                    RaycastHit[] hits = Physics.RaycastAll(posToSpray, self.playerHeldBy.gameplayCamera.transform.forward, self.playerHeldBy.grabDistance, mask);

                    bool foundHit = false;
                    RaycastHit hitInfo = default;

                    foreach (var hit in hits) {
                        if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Enemies") && hit.collider.gameObject.CompareTag("Enemy")) {
                            foundHit = true;
                            hitInfo = hit;
                            break;
                        }
                    }

                    if (foundHit) {
                        var sprayedHit = TryFindRoot(hitInfo.collider.gameObject.transform).gameObject;

                        if (sprayedHit != null && sprayedHit.CompareTag("Enemy") && sprayedHit.layer == LayerMask.NameToLayer("Enemies") && sprayedHit.TryGetComponent(out EnemyAI enemyAI) && enemyAI is UrchinAI) {
                            // The growth scales with frame time. Worked: at 60 fps, deltaTime is
                            // about 0.0167, so each axis grows about 0.083 per frame, or 5 per
                            // second of spraying.
                            sprayedHit.transform.localScale += Vector3.one * 5f * Time.deltaTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each HorseAI to the players it is launching. The landing handler below only reads
        /// this map and removes players from the lists.
        /// </summary>
        public static Dictionary<HorseAI, List<PlayerControllerB>> playersBeingLaunched = new Dictionary<HorseAI, List<PlayerControllerB>>();

        private static void PlayerControllerB_PlayerHitGroundEffects(On.GameNetcodeStuff.PlayerControllerB.orig_PlayerHitGroundEffects orig, PlayerControllerB self) {

            if (playersBeingLaunched.Keys.Count > 0) {
                // Only the list values are changed inside this loop, never the dictionary itself;
                // adding or removing a key while enumerating Keys would throw
                // InvalidOperationException.
                foreach (var key in playersBeingLaunched.Keys) {
                    if (playersBeingLaunched[key].Contains(self)) {
                        key.isLaunching = false;
                        key.launchingPlayerController = null;
                        key.launchTimer = 0;

                        // Removing the player means a later landing by the same player does not
                        // trigger this handling again for this horse.
                        playersBeingLaunched[key].Remove(self);

                        self.ResetFallGravity();

                        // Damage depends on the horse's launchForceIndex: 0 deals none, 1 deals
                        // 10, 2 deals 20, and any other value deals none and logs nothing.
                        switch (key.launchForceIndex) {
                            case 0:
                                Plugin.Logger.LogInfo("Horse launched with low power");
                                break;
                            case 1:
                                Plugin.Logger.LogInfo("Horse launched with medium power");
                                self.DamagePlayer(10, true, false, CauseOfDeath.Gravity);
                                break;
                            case 2:
                                Plugin.Logger.LogInfo("Horse launched with high power");
                                self.DamagePlayer(20, true, false, CauseOfDeath.Gravity);
                                break;
                        }

                        Plugin.Logger.LogInfo("Player being launched removed from horse list");
                    }
                }
            }            

            // The original ground effects run for every landing, whether or not the player was
            // being launched, and only after the launch handling above.
            orig(self);
        }

        /// <summary>
        /// Returns the child itself if it has a NetworkObject. Otherwise it returns the nearest
        /// ancestor that has one, or null if there is none.
        /// </summary>
        public static Transform TryFindRoot(Transform child) {
            Transform current = child;

            if (current.GetComponent<NetworkObject>() != null)
                return current;

            var parentWithNetObj = current.GetComponentInParent<NetworkObject>();

            return parentWithNetObj?.transform;
        }
    }
}
