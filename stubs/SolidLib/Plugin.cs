// Stand-in for the content library's plug-in (GUID solidlib), which registers through LethalLib.
using BepInEx;

namespace SolidLib
{
    [BepInPlugin(ModGUID, "SolidLib", "1.0.0")]
    [BepInDependency("evaisa.lethallib", BepInDependency.DependencyFlags.HardDependency)]
    public class SolidLibPlugin : BaseUnityPlugin
    {
        public const string ModGUID = "solidlib";

        private void Awake()
        {
            Logger.LogInfo("SolidLib is loaded");
        }
    }
}
