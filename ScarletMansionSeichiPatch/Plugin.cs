/*
 * Registers with BepInEx and applies the Patch hooks only when the target mod is loaded at or
 * above targetModVersion. Because the dependency is soft, this plugin still loads without the
 * target, but then it stays inert.
 */
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Logging;
using HarmonyLib;

namespace ScarletMansionSeichiPatch;

[BepInPlugin(modGUID, modName, modVersion)]
[BepInDependency(targetModGUID, BepInDependency.DependencyFlags.SoftDependency)]
public class Plugin : BaseUnityPlugin
{
  public const string modGUID = "dev.cyvaro.scarletmansion.seichipatch";
  private const string modName = "Scarlet Mansion Seichi Patch";
  private const string modVersion = "1.0.0";

  public const string targetModGUID = "dev.cyvaro.scarletmansion";
  public const string targetModVersion = "1.3.27";
  public static Plugin Instance { get; private set; }
  public static ManualLogSource logger { get; internal set; }
  public readonly Harmony harmony = new Harmony(modGUID);

  void Awake()
  {
    // Instance and logger are set before any early return, because Patch reads both.
    if (Instance == null) Instance = this;
    logger = BepInEx.Logging.Logger.CreateLogSource(modGUID);
    // Without the target mod, Awake returns without patching and without logging anything.
    if (!Chainloader.PluginInfos.ContainsKey(targetModGUID)) return;

    var targetInfo = Chainloader.PluginInfos[targetModGUID];
    var targetVersion = targetInfo.Metadata.Version;
    // A blank targetModVersion skips the version check. For example, target 1.3.26 compared with
    // 1.3.27 is false, so no patch is applied.
    var enforcedVersion = string.IsNullOrWhiteSpace(targetModVersion) ?
      true :
      targetVersion >= new System.Version(targetModVersion);

    if (enforcedVersion)
    {
      logger.LogInfo("Plugin " + modName + " has been added!");
      Patch.Activate();
    }

  }
}
