/*
 * Hooks the mod's three enemy skins into the enemy skin registry plugin. RegisterSkins loads each
 * skin's materials and prefabs from the mod's asset bundle into static fields on the skin classes,
 * builds optional name lists from comma-separated settings, and then registers each skin with its
 * default config entries.
 */
namespace Bozoros.Compatibility;

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AntlerShed.SkinRegistry;
using Bozoros.Patches;
using Bozoros.Skins;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;

internal class EnemySkinRegistryCompatibility
{
    private const string GUID = "antlershed.lethalcompany.enemyskinregistry";

    private static bool? _enabled;

    /// <summary>
    /// Checks BepInEx's loaded plugin list on first read and caches the answer.
    /// </summary>
    public static bool Enabled => _enabled ??= Chainloader.PluginInfos.ContainsKey(GUID);
    
    /// <summary>
    /// Kept out of line so the registry's types are needed only when this method actually runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
    internal static void RegisterSkins() {
        // Without the asset bundle nothing is loaded or registered.
        if (Plugin.BozorosStuff == null) return;

        GoofyPuffer.GoofyPufferMaterial = Plugin.BozorosStuff.LoadAsset<Material>("Assets/LethalCompany/Mods/Bozoros/Materials/GoofyPufferMat.mat");
        ClownGiant.ClownGiantMaterial = Plugin.BozorosStuff.LoadAsset<Material>("Assets/LethalCompany/Mods/Bozoros/Materials/ClownGiantMat.mat");
        ClownGiant.ClownHair = Plugin.BozorosStuff.LoadAsset<GameObject>("Assets/LethalCompany/Mods/Bozoros/Prefabs/Skins/ClownHair.prefab");
        ClownGiant.ClownNose = Plugin.BozorosStuff.LoadAsset<GameObject>("Assets/LethalCompany/Mods/Bozoros/Prefabs/Skins/ClownNose.prefab");
        SantaButler.SantaMaterial = Plugin.BozorosStuff.LoadAsset<Material>("Assets/LethalCompany/Mods/Bozoros/Materials/Xmas_SantaMat.mat");
        SantaButler.SantaHat = Plugin.BozorosStuff.LoadAsset<GameObject>("Assets/LethalCompany/Mods/Bozoros/Prefabs/Skins/Xmas_SantaHat.prefab");

        // When Settings is null the comparison is false and the block is skipped; Split keeps
        // spaces and empty entries, so 'Bob, Ann,,' yields 'Bob', ' Ann', '' and ''.
        if (Plugin.Settings?.GOOFY_PUFFER_NAMES.Value.Length > 0) {
            List<string> names = new List<string>();
            foreach (string name in Plugin.Settings.GOOFY_PUFFER_NAMES.Value.Split(',')) {
                names.Add(name);
            }
            GoofyPuffer.GoofyPufferNames = names;
            // This handler stays subscribed and reseeds the skin's Random after every level
            // generation, so picks repeat for a given map seed; the other skins use offsets 2 and
            // 3 for separate streams.
            LoadPatch.OnFinishGeneratingLevelPost += () => GoofyPuffer.Random = new System.Random(StartOfRound.Instance.randomMapSeed + 1);
        }

        if (Plugin.Settings?.CLOWN_GIANT_NAMES.Value.Length > 0) {
            List<string> names = new List<string>();
            foreach (string name in Plugin.Settings.CLOWN_GIANT_NAMES.Value.Split(',')) {
                names.Add(name);
            }
            ClownGiant.ClownGiantNames = names;
            LoadPatch.OnFinishGeneratingLevelPost += () => ClownGiant.Random = new System.Random(StartOfRound.Instance.randomMapSeed + 2);
        }

        if (Plugin.Settings?.SANTA_BUTLER_NAMES.Value.Length > 0) {
            List<string> names = new List<string>();
            foreach (string name in Plugin.Settings.SANTA_BUTLER_NAMES.Value.Split(',')) {
                names.Add(name);
            }
            SantaButler.SantaButlerNames = names;
            LoadPatch.OnFinishGeneratingLevelPost += () => SantaButler.Random = new System.Random(StartOfRound.Instance.randomMapSeed + 3);
        }

        // Registration happens whether or not any name list was set.
        EnemySkinRegistry.RegisterSkin(new GoofyPuffer(), new DefaultSkinConfigData(
            new [] { new DefaultSkinConfigEntry("Circus", 1.0F), new DefaultSkinConfigEntry("Fun", 1.0F) }, 1.0F, 0.0F
        ));
        EnemySkinRegistry.RegisterSkin(new ClownGiant(), new DefaultSkinConfigData(
            new [] { new DefaultSkinConfigEntry("Circus", 1.0F), new DefaultSkinConfigEntry("Fun", 1.0F) }, 1.0F, 0.0F
        ));
        EnemySkinRegistry.RegisterSkin(new SantaButler(), new DefaultSkinConfigData(
            new [] { new DefaultSkinConfigEntry("Jolly", 1.0F), new DefaultSkinConfigEntry("Fun", 1.0F) }, 1.0F, 0.0F
        ));
    }
}
