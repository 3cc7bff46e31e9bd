// Stand-in for the content-registration library's plug-in: applies the patches that hand registered content to the game.
using BepInEx;
using HarmonyLib;
using LethalLib.Modules;

namespace LethalLib
{
    [BepInPlugin(ModGUID, ModName, ModVersion)]
    public class Plugin : BaseUnityPlugin
    {
        public const string ModGUID = "evaisa.lethallib";
        public const string ModName = "LethalLib";
        public const string ModVersion = "0.16.2";

        private void Awake()
        {
            var harmony = new Harmony(ModGUID);
            harmony.PatchAll(typeof(Hooks));
            harmony.PatchAll(typeof(MapObjects));
        }
    }
}
