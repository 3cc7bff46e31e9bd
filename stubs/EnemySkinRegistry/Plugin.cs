// Stand-in for the enemy skin registry's plug-in: when an enemy spawns, a registered skin for it is applied.
using BepInEx;
using HarmonyLib;
using AntlerShed.SkinRegistry;
using Unity.Netcode;

namespace AntlerShed
{
    [BepInPlugin(ModGUID, ModName, ModVersion)]
    public class SkinRegistryPlugin : BaseUnityPlugin
    {
        public const string ModGUID = "antlershed.lethalcompany.enemyskinregistry";
        public const string ModName = "EnemySkinRegistry";
        public const string ModVersion = "1.4.6";

        private void Awake()
        {
            new Harmony(ModGUID).PatchAll(typeof(SkinRegistryPlugin));
        }

        [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.SpawnEnemyGameObject))]
        [HarmonyPostfix]
        private static void EnemySpawned(NetworkObjectReference __result)
        {
            if (__result.TryGet(out var spawned) && spawned.GetComponent<EnemyAI>() is EnemyAI enemy) EnemySkinRegistry.ApplySkin(enemy);
        }
    }
}
