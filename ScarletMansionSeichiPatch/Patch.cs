/*
 * Turns on a post-processing Volume from the Seichi scene when a round starts, but only while the
 * Scarlet Mansion dungeon patch is active. The postfix on RoundManager.SetPowerOffAtStart calls
 * GetVolume, which searches the loaded scenes for the volume and returns null if anything is
 * missing. A null result is logged as a warning and nothing else changes.
 */
using HarmonyLib;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace ScarletMansionSeichiPatch;

public class Patch
{
    /// <summary>
    /// Applies only the Harmony attributes declared on this class, using the shared Harmony
    /// instance, so Plugin.Instance must already be set.
    /// </summary>
    public static void Activate() => Plugin.Instance.harmony.PatchAll(typeof(Patch));
    public static Volume GetVolume()
    {
      var sceneCount = SceneManager.sceneCount;
      GameObject[] gameObjects = null;

      for (int i = 0; i < sceneCount; i++)
      {
        var scene = SceneManager.GetSceneAt(i);
        // The scene name is lowercased before comparing, so "Seichi" or "SEICHI" both match. The
        // loop stops at the first match.
        if (scene.name.ToLowerInvariant() == "seichi")
        {
          gameObjects = scene.GetRootGameObjects();
          Plugin.logger.LogInfo("Found Seichi scene");
          break;
        }
      }

      if (gameObjects == null)
      {
        return null;
      }

      foreach (var gameObject in gameObjects)
      {
        if (gameObject.name.ToLowerInvariant() == "environment")
        {
          // Find matches a direct child by exact name. Passing true to GetComponentInChildren also
          // returns components on inactive objects.
          var volumeTransform = gameObject.transform.Find("RaphtaliaVolume");
          if (volumeTransform != null)
          {
            return volumeTransform.GetComponentInChildren<Volume>(true);
          }
        }
      }

      return null;
    }

  [HarmonyPatch(typeof(RoundManager), "SetPowerOffAtStart")]
  [HarmonyPostfix]
  public static void ShipLandedPatch(ref RoundManager __instance)
  {
    // Returns early unless the mansion dungeon patch reports active.
    if (!ScarletMansion.DunGenPatch.Patch.active) return;
    Volume volume = GetVolume();
    if (volume == null)
    {
      Plugin.logger.LogWarning("Couldn't setup SDM/Seichi compatibility feature");
      return;
    }

    volume.enabled = true;
  }
}
