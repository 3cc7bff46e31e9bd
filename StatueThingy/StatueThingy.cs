/*
 * Registers a BepInEx plugin that, on Awake, stores its logger and instance, applies every Harmony
 * patch in the assembly, then runs each non-public method marked with
 * RuntimeInitializeOnLoadMethod. Patch and Unpatch share one lazily created Harmony instance.
 */
using System.Reflection;

using BepInEx;
using BepInEx.Logging;

using HarmonyLib;

using UnityEngine;

using System.Runtime.CompilerServices;

namespace StatueThingy {
	[BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
	public class StatueThingy : BaseUnityPlugin {
		public static StatueThingy Instance { get; private set; } = null!;
		internal new static ManualLogSource Logger { get; private set; } = null!;
		internal static Harmony? Harmony { get; set; }

		internal static void Patch() {
			// Reusing the existing instance keeps one Harmony identity, so UnpatchSelf removes
			// every patch applied here.
			Harmony ??= new Harmony(MyPluginInfo.PLUGIN_GUID);

			Logger.LogDebug("Patching...");

			Harmony.PatchAll();

			Logger.LogDebug("Finished patching!");
		}

		internal static void Unpatch() {
			Logger.LogDebug("Unpatching...");

			Harmony?.UnpatchSelf();

			Logger.LogDebug("Finished unpatching!");
		}

		private void Awake() {
			// Logger is assigned first because Patch logs through it.
			Logger = base.Logger;

			Instance = this;

			Patch();
			ExecuteNetcodePatcher();

			Logger.LogInfo($"{MyPluginInfo.PLUGIN_GUID} v{MyPluginInfo.PLUGIN_VERSION} has loaded!");
		}

		private static void ExecuteNetcodePatcher() {
			var types = Assembly.GetExecutingAssembly().GetTypes();

			foreach (var type in types) {
				// Only non-public methods are scanned, both static and instance.
				var methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);

				foreach (var method in methods) {
					var attributes = method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false);

					if (attributes.Length <= 0) {
						continue;
					}

					method.Invoke(null, null);
				}
			}
		}
	}
}
