/*
 * Picks one pose for a statue per map seed and plays it on every client. When the network object
 * spawns, the server waits until the animator and trigger names are set, draws an index from a
 * Random seeded with the round's map seed and sends it by client RPC. Each client then waits for
 * the same setup, hashes the trigger names once into a shared list and fires the trigger at that
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using BepInEx.Bootstrap;

using Unity.Netcode;

using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace StatueThingy {
	[AddComponentMenu("ZaldaNix/StatueThingy/" + nameof(StatueThingySync))]
	public class StatueThingySync : NetworkBehaviour {
		[SerializeField] private Animator animator = null!;

		[SerializeField] private string[] poseTriggers = Array.Empty<string>();

		private readonly LinkedList<int> _poseTriggersHash = new();

		[ClientRpc]
		private void SyncPoseClientRpc(int index) {
			if (!isActiveAndEnabled) {
				return;
			}

			StartCoroutine(WaitUntilInitializationAndApply(index));
		}

		private void Start() {
			// Only the server or host spawns the object.
			if (!this.IsHost && !this.IsServer) {
				return;
			}

			var networkObject = this.GetComponent<NetworkObject>();

			if (networkObject.IsSpawned) {
				return;
			}

			networkObject.Spawn(true);
		}

		public override void OnNetworkSpawn() {
			base.OnNetworkSpawn();

			StartCoroutine(WaitUntilInitializationAndSync());
		}

		IEnumerator WaitUntilInitializationAndApply(int index) {
			yield return new WaitUntil(() => this is { animator: not null, poseTriggers.Length: > 0 });

			if (_poseTriggersHash.Count <= 0) {
				foreach (var triggerName in poseTriggers) {
					_poseTriggersHash.AddLast(Animator.StringToHash(triggerName));
				}
			}

			ApplyPose(index);
		}

		IEnumerator WaitUntilInitializationAndSync() {
			yield return new WaitUntil(() => this is { animator: not null, poseTriggers.Length: > 0 });

			if (!this.IsHost && !this.IsServer) {
				yield break;
			}

			if (_poseTriggersHash.Count <= 0) {
				foreach (var triggerName in poseTriggers) {
					_poseTriggersHash.AddLast(Animator.StringToHash(triggerName));
				}
			}

			var random = new Random(StartOfRound.Instance.randomMapSeed);
			// The upper bound is exclusive: with three triggers the index is 0, 1 or 2.
			var index = random.Next(0, poseTriggers.Length);

			SyncPoseClientRpc(index);
		}

		private void ApplyPose(int index) {
			animator?.SetTrigger(_poseTriggersHash.ElementAt(index));
		}
	}
}
