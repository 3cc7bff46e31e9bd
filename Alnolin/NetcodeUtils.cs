/*
 * Collects prefabs for network registration and adds them to Netcode's prefab list after the
 * game's network manager starts. InitNetcode runs this assembly's non-public
 * RuntimeInitializeOnLoadMethod methods, then patches GameNetworkManager.Start once, so prefabs
 * must be registered before that Start runs.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

namespace Alnolin
{
	internal static class NetcodeUtils
	{
		private static class Patch
		{
			internal static bool IsPatched;

			[HarmonyPatch(typeof(GameNetworkManager), "Start")]
			[HarmonyPostfix]
			[HarmonyWrapSafe]
			private static void StartPatch()
			{
				foreach (GameObject prefab in m_Prefabs)
				{
					// Skips prefabs already in the network config, so a repeated Start does not
					// add them twice.
					if (!NetworkManager.Singleton.NetworkConfig.Prefabs.Contains(prefab))
					{
						NetworkManager.Singleton.AddNetworkPrefab(prefab);
					}
				}
			}
		}

		private static HashSet<GameObject> m_Prefabs = new HashSet<GameObject>();

		internal static void InitNetcode(Harmony harmony)
		{
			foreach (var type in KUtility.GetAssemblyTypes())
			{
				foreach (var method in type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance |
				                                       BindingFlags.Static))
				{
					try
					{
						// A missing dependency assembly hit while reading attributes is swallowed,
						// so one bad method does not stop the scan.
						if (method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute),
							    false).Length > 0)
							method.Invoke(null, null);
					}
					catch (System.IO.FileNotFoundException) //To Prevent Dumb Stuff
					{
					}
				}
			}

			if (!Patch.IsPatched && harmony is not null)
			{
				harmony.PatchAll(typeof(Patch));
				Patch.IsPatched = true;
			}
		}

		internal static void RegisterNetworkPrefab(GameObject prefab)
		{
			if (!m_Prefabs.Contains(prefab))
			{
				m_Prefabs.Add(prefab);
			}
		}

		internal static void RegisterNetworkPrefab(this EnemyType enemyType)
		{
			RegisterNetworkPrefab(enemyType.enemyPrefab);
		}

		internal static void RegisterNetworkPrefab(this Item item)
		{
			RegisterNetworkPrefab(item.spawnPrefab);
		}
	}
}
