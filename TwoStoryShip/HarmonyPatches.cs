using System.Linq;
using HarmonyLib;
using Unity.AI.Navigation;
using UnityEngine;

/// <summary>
/// Patches applied by Plugin.Awake. The three flags tell Setup which other ship mods are present,
/// found by the objects those mods add to the ship, and are false when those objects are absent.
/// </summary>
public class HarmonyPatches
{
	public static bool enabledWiderShip;
	public static bool enabledCelestialTint;
	public static bool enabledShipWindow;

	/// <summary>
	/// The ship exists once StartOfRound has started, so the interior is rebuilt then.
	/// </summary>
	[HarmonyPatch(typeof(StartOfRound), "Start")]
	[HarmonyPostfix]
	private static void ShipStart()
	{
		if (GameObject.Find("Environment/HangarShip/ShipInside") == null) return;
		enabledWiderShip = GameObject.Find("FloorBoth") != null;
		enabledCelestialTint = GameObject.Find("ShipLightsPost_copy") != null;
		enabledShipWindow = GameObject.Find("Window1") != null || GameObject.Find("Window2") != null || GameObject.Find("Window3") != null;
		Setup.ShipSetup();
	}

	/// <summary>
	/// A moon that does not regenerate gets the ship navmesh before the game loads the level.
	/// </summary>
	[HarmonyPatch(typeof(RoundManager), nameof(RoundManager.LoadNewLevel))]
	[HarmonyPrefix]
	private static void NavBeforeLevel(SelectableLevel newLevel)
	{
		if (!RegenerateNav(newLevel)) Setup.NavSetup();
	}

	/// <summary>
	/// A moon that regenerates gets the ship navmesh after the game (and the mods before this one)
	/// loaded the level, then its navmesh is built again.
	/// </summary>
	[HarmonyPatch(typeof(RoundManager), nameof(RoundManager.LoadNewLevel))]
	[HarmonyPostfix]
	[HarmonyPriority(Priority.Last)]
	private static void NavAfterLevel(SelectableLevel newLevel)
	{
		if (!RegenerateNav(newLevel)) return;
		Setup.NavSetup();
		foreach (NavMeshSurface surface in Object.FindObjectsOfType<NavMeshSurface>()) surface.BuildNavMesh();
	}

	/// <summary>
	/// With Regenerate Navmesh on, every moon but the blacklisted ones regenerates; with it off, only
	/// the whitelisted ones do. Names are compared whole, e.g. "220 Assurance".
	/// </summary>
	public static bool RegenerateNav(SelectableLevel level)
	{
		bool regen = TwoStoryShipConfig.regenNav.Value;
		string list = regen ? TwoStoryShipConfig.moonNoRegen.Value : TwoStoryShipConfig.moonRegen.Value;
		return list.Split(',').Any(moon => moon.Trim() == level.PlanetName) != regen;
	}
}
