// Stand-in for the in-game config menu library's plug-in.
using BepInEx;

namespace LethalConfig
{
    [BepInPlugin(ModGuid, ModName, ModVersion)]
    public class LethalConfigPlugin : BaseUnityPlugin
    {
        public const string ModGuid = "ainavt.lc.lethalconfig";
        public const string ModName = "LethalConfig";
        public const string ModVersion = "1.0.0";
    }
}
