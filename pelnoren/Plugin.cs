using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace pelnoren;

/// <summary>
/// The plug-in: fits the magnet lever and the light switch into every cruiser that starts.
/// </summary>
[BepInPlugin("pelnoren.cruiser_additions", "cruiser_additions", "1.0.0")]
public class Plugin : BaseUnityPlugin{
    public static Harmony harmony;
    static GameObject lever;
    static GameObject light_switch;

    void Awake(){
        harmony = new Harmony(Info.Metadata.GUID);
        lever = template("cruiser_magnet_lever");
        light_switch = template("cruiser_light_switch");
        harmony.PatchAll(typeof(Plugin));
        Logger.LogInfo("cruiser_additions loaded");
    }

    /// <summary>
    /// An inactive object with an InteractTrigger child, copied onto each cruiser.
    /// </summary>
    static GameObject template(string name){
        GameObject go = new GameObject(name);
        go.SetActive(false);
        new GameObject("trigger", typeof(InteractTrigger)).transform.SetParent(go.transform, false);
        DontDestroyOnLoad(go);
        return go;
    }

    [HarmonyPatch(typeof(VehicleController), nameof(VehicleController.Start))]
    [HarmonyPostfix]
    static void fit(VehicleController __instance){
        fit<cruiser_magnet_lever_component>(lever, __instance);
        fit<cruiser_light_switch_component>(light_switch, __instance);
    }

    static void fit<T>(GameObject part, VehicleController cruiser) where T : MonoBehaviour{
        // The copy is named "<name>(Clone)", which the components look for before hooking the trigger.
        GameObject copy = Instantiate(part, cruiser.transform, false);
        copy.AddComponent<T>();
        copy.SetActive(true);
    }
}
