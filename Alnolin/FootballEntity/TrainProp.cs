/*
 * Makes the toy-train scrap item spawn the entity when it is grabbed on the server.
 * wasHeldOnServer limits each prop to one attempt. The static wasSpawnedThisRound limits all props
 * to one forced spawn per round, and the ShipLeave patch resets it.
 */
using GameNetcodeStuff;
using UnityEngine;

namespace Alnolin.FootballEntity
{
    public class TrainProp : GrabbableObject
    {
        public bool wasHeldOnServer { get; private set; }
        public static bool wasSpawnedThisRound;

        public override void GrabItem()
        {
            base.GrabItem();
            if (IsServer && !wasHeldOnServer)
            {
                // This is set even if the spawn conditions fail. For example, a first grab inside
                // the ship room uses up this prop's only attempt.
                wasHeldOnServer = true;
                ForceSpawnEnemy();
            }
        }
        public override void EquipItem()
        {
            base.EquipItem();
        }
        public override void PocketItem()
        {
            base.PocketItem();
        }
        public override void DiscardItem()
        {
            base.DiscardItem();
        }
        private void ForceSpawnEnemy()
        {
            if (IsServer && !wasSpawnedThisRound && !isInShipRoom && RoundManager.Instance && StartOfRound.Instance && !StartOfRound.Instance.inShipPhase)
            {
                Debug.Log("[H] Trying to force spawn enemy by: " + (playerHeldBy?.playerUsername));
                wasSpawnedThisRound = true;

                // Spawn near the player unless we have spawnpoints
                var points = RoundManager.Instance.outsideAINodes;
                // Uses a random outside AI node when any exist; otherwise it uses the holder's
                // position.
                var position = points != null && points.Length > 0 ? points[UnityEngine.Random.Range(0, points.Length)].transform.position : playerHeldBy.transform.position;

                var enemyObjRef = RoundManager.Instance.SpawnEnemyGameObject(position, 0, -1, Plugin.EnemyDef);
                if (enemyObjRef.TryGet(out var networkObject))
                {
                    // The spawned entity records who held the train.
                    networkObject.GetComponent<FootballAI>().PlayerSpawnedBy = playerHeldBy;
                }
            }
        }
    }
}
