using System.Linq;
using GameNetcodeStuff;
using Host;
using SolidLib.Registry;
using Unity.Netcode;
using UnityEngine;

namespace Tests.SurfacedPart
{
    /// <summary>What the tests of part 009 place in the shared round: the local player ready at a spot, enemies and items from the part's registrations.</summary>
    internal static class SurfacedScene
    {
        public static Round Round => GameFixture.Round;

        /// <summary>The local player alive, unhurt, empty-handed and facing +z at the position; the ship landed.</summary>
        public static PlayerControllerB Ready(Vector3 at)
        {
            Clear();
            var p = Round.Players[0];
            p.transform.position = at;
            p.transform.rotation = Quaternion.identity;
            p.health = 100;
            p.isPlayerDead = false;
            p.isPlayerControlled = true;
            p.deadBody = null;
            p.inAnimationWithEnemy = null;
            p.externalForces = Vector3.zero;
            p.fallValueUncapped = 0f;
            p.currentlyHeldObjectServer = null;
            p.isHoldingObject = p.twoHanded = p.performingEmote = false;
            Round.Ship.inShipPhase = false;
            Round.Ship.shipHasLanded = true;
            Round.Ship.shipIsLeaving = false;
            return p;
        }

        /// <summary>Removes what the part's tests placed, and the horses' launch lists that outlive them (a horse still touching the player launches it again each frame).</summary>
        public static void Clear()
        {
            foreach (var o in Object.FindObjectsOfType<Component>().Where(c => c is NetworkObject && c.GetComponentsInChildren<MonoBehaviour>().Any(b => b.GetType().Assembly == typeof(Surfaced.Plugin).Assembly || b is Seamine || b is Bertha)))
                Object.Destroy(o.gameObject);
            FrameClock.Step();
            Surfaced.Patches.SurfacedPatches.playersBeingLaunched.Clear();
        }

        /// <summary>Spawns the enemy the part registered under that name, as the round does, and runs its first frame.</summary>
        public static T Spawn<T>(string name, Vector3 at) where T : EnemyAI
        {
            var reference = Round.Rounds.SpawnEnemyGameObject(at, 0f, -1, Registries.EnemyRegistry[name]);
            reference.TryGet(out NetworkObject spawned);
            FrameClock.Step();
            return spawned.GetComponent<T>();
        }

        /// <summary>Spawns the item registered under that name, as the round does.</summary>
        public static T Item<T>(string name, Vector3 at) where T : GrabbableObject
        {
            var go = Object.Instantiate(Registries.ItemRegistry[name].spawnPrefab, at, Quaternion.identity);
            go.GetComponent<NetworkObject>().Spawn();
            FrameClock.Step();
            return go.GetComponent<T>();
        }

        /// <summary>Spawns the map object the part registered under that name, as the round does; returns its script.</summary>
        public static T MapObject<T>(string name, Vector3 at) where T : Component
        {
            var go = Object.Instantiate(Registries.MapObjectRegistry[name], at, Quaternion.identity);
            go.GetComponent<NetworkObject>().Spawn(true);
            FrameClock.Step();
            return go.GetComponentInChildren<T>();
        }

        public static void Hold(PlayerControllerB player, GrabbableObject item)
        {
            item.playerHeldBy = player;
            item.isHeld = true;
            player.currentlyHeldObjectServer = player.ItemSlots[0] = item;
            player.isHoldingObject = true;
        }

        public static T Place<T>(Vector3 at, int layer) where T : Component
        {
            var go = new GameObject(typeof(T).Name) { layer = layer };
            go.transform.position = at;
            go.AddComponent<SphereCollider>();
            return go.AddComponent<T>();
        }

        public static T Field<T>(object target, string name) =>
            (T)(target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)).GetValue(target);

        public static int Count(AudioSource source, string clip) => source.played.Count(c => c != null && c.name == clip);
    }
}
