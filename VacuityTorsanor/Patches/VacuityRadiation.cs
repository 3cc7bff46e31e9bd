using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

namespace VacuityTorsanor.Patches;

/// <summary>
/// this script for 1 purpose only... 
/// tell players they walk radiation area
/// </summary>
public class VacuityRadiation : NetworkBehaviour
{
    //just displays it in HUD
    public void ShowMessage()
    {
        // Shows only on the local HUD. LC_Tip1 is the tip's save key.
        HUDManager.Instance.DisplayTip("WARNING", "High radiation level!", true, false, "LC_Tip1");
    }

    [Header("Radiation Setings")]
    [Space]
    public bool showMessage = true;
}
