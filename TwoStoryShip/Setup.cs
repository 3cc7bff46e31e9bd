/*
 * Replaces the stock hangar ship interior with a two- or three-storey shell loaded from
 * Plugin.bundle. ShipSetup places the new shell at the stock interior's pose, then moves, resizes,
 * clones or hides stock scene objects by name to fit it. Which branch runs depends on the
 * HarmonyPatches flags and the TwoStoryShipConfig toggles. When enabledShipWindow is set, the
 * window step runs later as the ShipWindowSetup coroutine; NavSetup separately swaps the ship
 * navmesh and refreshes the ladder links. Objects are reached through GameObject.Find by name or
 * path, and the helpers swallow failures, so a missing object is skipped without any error.
 */
using System.Collections;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Every member is static. Instantiate comes from the inherited UnityEngine.Object statics, and the
/// coroutine is started on StartOfRound.Instance, so no Setup component has to exist in the scene.
/// </summary>
public class Setup : MonoBehaviour
{
	/// <summary>
	/// Rebuilds the interior once. Order matters: the lights and copies are renamed or cloned
	/// before they are moved, the new shell must exist before its parts are looked up under
	/// "LorrolorShip/...", and shipBounds is set last from the new shell's collider.
	/// </summary>
	public static void ShipSetup()
	{
		// Materials taken from the stock interior before it is hidden. Its index 0, 1 and 2 are
		// reused as the base, wall and floor slots of the new meshes, so the stock renderer needs
		// at least three materials or the later array builds throw inside their try blocks.
		Material[] stockMaterials = GameObject.Find("Environment/HangarShip/ShipInside").GetComponent<MeshRenderer>().materials;
		// Index map used throughout: 0 is the stock catwalk material, 1 the stock rail-post
		// material, 2 BlackRubber, 3 Glass, 4 FancyWall and 5 FancyWoodTextureAtlas. Glass at 3
		// fills the window slots of walls and floors.
		Material[] palette = {
			GameObject.Find("Environment/HangarShip/CatwalkShip").GetComponent<MeshRenderer>().materials[0],
			GameObject.Find("Environment/HangarShip/ShipRailPosts").GetComponent<MeshRenderer>().materials[0],
			Plugin.bundle.LoadAsset<Material>("Assets/WelroTro/Material/BlackRubber.mat"),
			Plugin.bundle.LoadAsset<Material>("Assets/WelroTro/Material/Glass.mat"),
			Plugin.bundle.LoadAsset<Material>("Assets/WelroTro/Material/FancyWall.mat"),
			Plugin.bundle.LoadAsset<Material>("Assets/WelroTro/Material/FancyWoodTextureAtlas.mat")
		};
		// melShip is the new shell. Later steps use its pose and parent to place the upper floor
		// and the window prefabs, so it has to be set in both layout branches.
		GameObject melShip, melCatwalk;
		// Wider layout. Its trigger sizes, light offsets and part positions all differ from the
		// narrow branch below.
		if (HarmonyPatches.enabledWiderShip)
		{
			// The new shell takes the stock ShipInside's position, rotation and parent, so the two
			// line up. ShipInside is still active at this point, which lets GameObject.Find see
			// it; it is hidden only at the end.
			melShip = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/ShipInsideWider.prefab"), GameObject.Find("Environment/HangarShip/ShipInside").transform.position, GameObject.Find("Environment/HangarShip/ShipInside").transform.rotation, GameObject.Find("Environment/HangarShip/ShipInside").transform.parent);
			melShip.name = "LorrolorShip";
			// The empty sibling is given the name ShipInsideBoth so that the Active call further
			// down finds it by that name and hides it.
			GameObject melShipBoth = Instantiate(new GameObject(), melShip.transform.parent);
			melShipBoth.name = "ShipInsideBoth";
			// The six renames run in sequence. If any of these clones is absent, Find returns null
			// and the rename throws, and the catch builds the whole set by cloning stock lights.
			try
			{
				GameObject.Find("Area Light (4)(Clone)_left").name = "2StoryLight0";
				GameObject.Find("Area Light (5)(Clone)_left").name = "2StoryLight1";
				GameObject.Find("Area Light (7)(Clone)_left").name = "2StorySpotlight0";
				GameObject.Find("Area Light (8)(Clone)_left").name = "2StorySpotlight1";
				GameObject.Find("HangingLamp (3)(Clone)_left").name = "2StoryLamp0";
				GameObject.Find("HangingLamp (4)(Clone)_left").name = "2StoryLamp1";
				// These positions are local to each light's parent, so their units follow that
				// parent's scale.
				Move("2StoryLight0", new Vector3(850, 0, 433));
				Move("2StoryLight1", new Vector3(-600, 0, 433));
				Move("2StorySpotlight0", new Vector3(850, 0, 433));
				Move("2StorySpotlight1", new Vector3(-600, 0, 433));
				Move("2StoryLamp0", new Vector3(850, 0, 500));
				Move("2StoryLamp1", new Vector3(-600, 0, 500));
			}
			catch
			{
				// Each Create clones a stock light next to the original and gives it the same name
				// the try block would have used, so later Brighten and Create calls find the light
				// either way.
				Create("Area Light (4)", "2StoryLight0", new Vector3(850, 0, 433));
				Create("Area Light (4)", "2StoryLight1", new Vector3(-600, 0, 433));
				Create("Area Light (7)", "2StorySpotlight0", new Vector3(850, 0, 433));
				Create("Area Light (7)", "2StorySpotlight1", new Vector3(-600, 0, 433));
				Create("HangingLamp (3)", "2StoryLamp0", new Vector3(850, 0, 500));
				Create("HangingLamp (3)", "2StoryLamp1", new Vector3(-600, 0, 500));
			}
			try
			{
				// The right-hand set uses the same X values as the left-hand set but is offset by
				// (0, -720, -510) for the lights and by (0, -720, -500) for the lamps. For
				// example, 433 becomes -77.
				GameObject.Find("Area Light (4)(Clone)_right").name = "2StoryLight2";
				GameObject.Find("Area Light (5)(Clone)_right").name = "2StoryLight3";
				GameObject.Find("Area Light (7)(Clone)_right").name = "2StorySpotlight2";
				GameObject.Find("Area Light (8)(Clone)_right").name = "2StorySpotlight3";
				GameObject.Find("HangingLamp (3)(Clone)_right").name = "2StoryLamp2";
				GameObject.Find("HangingLamp (4)(Clone)_right").name = "2StoryLamp3";
				Move("2StoryLight2", new Vector3(850, -720, -77));
				Move("2StoryLight3", new Vector3(-600, -720, -77));
				Move("2StorySpotlight2", new Vector3(850, -720, -77));
				Move("2StorySpotlight3", new Vector3(-600, -720, -77));
				Move("2StoryLamp2", new Vector3(850, -720, 0));
				Move("2StoryLamp3", new Vector3(-600, -720, 0));
			}
			catch
			{
				Create("Area Light (4)", "2StoryLight2", new Vector3(850, -720, -77));
				Create("Area Light (4)", "2StoryLight3", new Vector3(-600, -720, -77));
				Create("Area Light (7)", "2StorySpotlight2", new Vector3(850, -720, -77));
				Create("Area Light (7)", "2StorySpotlight3", new Vector3(-600, -720, -77));
				Create("HangingLamp (3)", "2StoryLamp2", new Vector3(850, -720, 0));
				Create("HangingLamp (3)", "2StoryLamp3", new Vector3(-600, -720, 0));
			}
			// The clone is taken from OutsideShipRoom before a later Move shifts it, so the copy keeps
			// the original's transform and is then placed at (0, 5, 2).
			Create("OutsideShipRoom", "OutsideShipRoom0", new Vector3(0, 5, 2));
			// This turns off the clone made above, together with several stock parts.
			Active("ShipInsideBoth", false);
			// GameObject.Find returns only active objects, so once these parts are hidden no later
			// name lookup in this class can reach them.
			Active("Right wall", false);
			Active("FloorBoth", false);
			Active("ShipRailsBoth", false);
			Active("ShipRailPostsBoth", false);
			Active("CatwalkBoth", false);
			Active("CatwalkRLBBoth", false);
			Active("CatwalkRLBoth", false);
			Active("Cube.005 (1)", false);
			Active("Light (1)", false);
			Active("Light (2)", false);
			Active("Environment/HangarShip/VentEntrance", false);
			// Move sets localPosition, so each vector is relative to the part's current parent,
			// not to world space.
			Move("ScavengerModelSuitParts/Circle.002", new Vector3(5, -2.7f, 15.8f));
			Move("ScavengerModelSuitParts/OxyCharger(Clone)", new Vector3(5, -2.7f, 15.5f));
			Move("AirFilterThing", new Vector3(5.5f, 2.6f, 1.7f));
			Move("Cube.005 (2)", new Vector3(-5, 3, -5));
			Move("ChargeStation", new Vector3(4.7f, 1, -5));
			Move("GiantCylinderMagnet", new Vector3(-0.3f, 2.5f, -14.7f));
			Move("HangarDoorButtonPanel", new Vector3(-4.8f, 4, -4.3f));
			Move("LadderShort", new Vector3(9.4f, -2.6f, 4.4f));
			Move("LadderShort (1)", new Vector3(-9, -2.6f, -15.7f));
			Move("LeavingShip (1)", new Vector3(0.8f, 3.3f, 11.3f));
			Move("LeavingShip (2)", new Vector3(-5, 3.3f, 0));
			Move("LeavingShip (3)", new Vector3(5.2f, 3.3f, -10.8f));
			Move("LeavingShip (4)", new Vector3(13.7f, 3.3f, 12.2f));
			Move("LeavingShip (5)", new Vector3(21, 3.3f, 0));
			Move("LeavingShip (7)", new Vector3(18, 3.3f, -12));
			Move("MagnetLever", new Vector3(-7.5f, 1.5f, -14));
			Move("MeterBoxDevice.001", new Vector3(-4.3f, 1, 1.4f));
			Move("OutsideShip (4)", new Vector3(18, 4, 0));
			Move("OutsideShipRoom", new Vector3(0, 0, 5));
			Move("ShipBoundsTrigger", new Vector3(-1, 9.2f, -6.4f));
			Move("ShipInnerRoomBoundsTrigger", new Vector3(-1.1f, 7, -6.7f));
			Move("SideMachineryLeft", new Vector3(-4.9f, 1.5f, -14.8f));
			Move("SideMachineryRight", new Vector3(-4, 1.9f, 1));
			Move("SingleScreen", new Vector3(-7.5f, -1.5f, 0.45f));
			Move("Environment/HangarShip/StickyNoteItem", new Vector3(7.5f, 2, -14.96f));
			Move("Environment/HangarShip/ThrusterBackRight", new Vector3(7.4f, -0.2f, 0.4f));
			Move("Environment/HangarShip/ThrusterBackLeft", new Vector3(7.4f, -0.2f, -13.9f));
			Move("Environment/HangarShip/ThrusterFrontRight", new Vector3(-2.1f, -0.2f, 0.4f));
			Move("Environment/HangarShip/ThrusterFrontLeft", new Vector3(-2.1f, -0.2f, -13.9f));
			// Rotate replaces the local Euler angles outright instead of adding to them.
			Rotate("HangarDoorButtonPanel", new Vector3(90, 0, 0));
			Rotate("MagnetLever", new Vector3(90, 0, 180));
			Rotate("SingleScreen", new Vector3(270, 64.3f, 180));
			// The triggers grow with the wider shell. For example, ShipBoundsTrigger is 22.5 deep
			// on Z here and 14.5 in the narrow branch, 8 units more, which matches the extra room.
			Size("LeavingShip (2)", new Vector3(1, 12.2f, 20));
			Size("LeavingShip (5)", new Vector3(24, 12, 1));
			Size("OutsideShip (4)", new Vector3(19, 10, 1));
			Size("ShipBoundsTrigger", new Vector3(28.8f, 20.1f, 22.5f));
			Size("ShipInnerRoomBoundsTrigger", new Vector3(23, 16, 17));
			// Brighten multiplies each light's range by 4. It changes range, not intensity.
			Brighten("2StoryLight0", 4);
			Brighten("2StoryLight1", 4);
			Brighten("2StorySpotlight0", 4);
			Brighten("2StorySpotlight1", 4);
			// porch0On picks the catwalk prefab and the matching outside colliders. With the
			// porch, OutsideShip (1) and (2) sit at X 5.5 with length 23; without it they sit at X
			// 7 with length 20.
			if (TwoStoryShipConfig.porch0On.Value)
			{
				// The catwalk is parented under melShip, so it is found later as
				// LorrolorShip/Catwalk1.
				melCatwalk = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/ShipWiderCatwalk1.prefab"), melShip.transform.position, melShip.transform.rotation, melShip.transform);
				melCatwalk.name = "Catwalk1";
				Move("OutsideShip", new Vector3(-4.2f, 2.2f, 0.1f));
				Move("OutsideShip (1)", new Vector3(5.5f, 4, -9));
				Move("OutsideShip (2)", new Vector3(5.5f, 4, 9));
				Move("OutsideShip (3)", new Vector3(-3.5f, 5, 0));
				Size("OutsideShip (1)", new Vector3(23, 10, 1));
				Size("OutsideShip (2)", new Vector3(23, 10, 1));
				Size("OutsideShip (3)", new Vector3(5, 1, 16));
				// Only the porch prefab's Catwalk child is given palette[0] here. The shared
				// Catwalk1/Detail material is set later for both prefabs.
				GameObject.Find("LorrolorShip/Catwalk1/Catwalk").GetComponent<MeshRenderer>().materials = new Material[] { palette[0] };
			}
			else
			{
				melCatwalk = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/ShipWiderCatwalk0.prefab"), melShip.transform.position, melShip.transform.rotation, melShip.transform);
				melCatwalk.name = "Catwalk1";
				Move("OutsideShip", new Vector3(-4.2f, 2.2f, 0.1f));
				Move("OutsideShip (1)", new Vector3(7, 4, -9));
				Move("OutsideShip (2)", new Vector3(7, 4, 9));
				Move("OutsideShip (3)", new Vector3(-2, 5, 0));
				Size("OutsideShip (1)", new Vector3(20, 10, 1));
				Size("OutsideShip (2)", new Vector3(20, 10, 1));
				Size("OutsideShip (3)", new Vector3(2, 1, 16));
			}
		}
		else
		{
			// Narrow layout. Here no lights are renamed; every upper-floor light is a fresh clone
			// of a stock light.
			melShip = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/ShipInside.prefab"), GameObject.Find("Environment/HangarShip/ShipInside").transform.position, GameObject.Find("Environment/HangarShip/ShipInside").transform.rotation, GameObject.Find("Environment/HangarShip/ShipInside").transform.parent);
			melShip.name = "LorrolorShip";
			Create("Area Light (3)", "2StoryLight0", new Vector3(800, 0, 500));
			Create("Area Light (3)", "2StoryLight1", new Vector3(-600, 0, 500));
			Create("Area Light (7)", "2StorySpotlight0", new Vector3(800, 0, 315));
			Create("Area Light (7)", "2StorySpotlight1", new Vector3(-600, 0, 315));
			Create("HangingLamp (2)", "2StoryLamp0", new Vector3(800, 0, 500));
			Create("HangingLamp (2)", "2StoryLamp1", new Vector3(-600, 0, 500));
			Move("ScavengerModelSuitParts/Circle.002", new Vector3(7, -2.7f, 10.5f));
			Move("ScavengerModelSuitParts/OxyCharger(Clone)", new Vector3(7, -2.7f, 10.2f));
			Move("GiantCylinderMagnet", new Vector3(-0.3f, 2.5f, -9.7f));
			Move("LadderShort", new Vector3(9.4f, -2.6f, 1.4f));
			Move("LadderShort (1)", new Vector3(-9, -2.6f, -10.7f));
			Move("LeavingShip (1)", new Vector3(0.8f, 3.3f, 8.3f));
			Move("LeavingShip (2)", new Vector3(-5, 3.3f, 1));
			Move("LeavingShip (3)", new Vector3(5.2f, 3.3f, -5.8f));
			Move("LeavingShip (4)", new Vector3(13.7f, 3.3f, 9.2f));
			Move("LeavingShip (5)", new Vector3(21, 3.3f, 2));
			Move("MeterBoxDevice.001", new Vector3(-4.3f, 1, -1.6f));
			Move("OutsideShip (4)", new Vector3(18, 4, 1));
			Move("OutsideShipRoom", new Vector3(0, 0, 2));
			Move("ShipBoundsTrigger", new Vector3(-1, 9.2f, -5.4f));
			Move("ShipInnerRoomBoundsTrigger", new Vector3(-1.1f, 7, -5.7f));
			Move("SideMachineryRight", new Vector3(-4, 1.9f, -2));
			Move("Environment/HangarShip/ThrusterBackRight", new Vector3(7.4f, -0.2f, -2.6f));
			Move("Environment/HangarShip/ThrusterFrontRight", new Vector3(-2.1f, -0.2f, -2.6f));
			Size("LeavingShip (2)", new Vector3(1, 12, 12));
			Size("LeavingShip (5)", new Vector3(15, 12, 1));
			Size("OutsideShip (4)", new Vector3(11, 10, 1));
			Size("OutsideShipRoom", new Vector3(1, 2, 1));
			Size("ShipBoundsTrigger", new Vector3(28.8f, 20.1f, 14.5f));
			Size("ShipInnerRoomBoundsTrigger", new Vector3(23, 16, 9));
			// Range multipliers compound with any earlier change. A stock range of 10 becomes 30
			// after this call.
			Brighten("Area Light (4)", 3);
			Brighten("2StoryLight0", 2);
			Brighten("Area Light (7)", 3);
			// The narrow porch colliders mirror the wider ones, but their Z lengths and offsets
			// are shorter. For example, OutsideShip (3) is 8 deep here and 16 in the wider layout.
			if (TwoStoryShipConfig.porch0On.Value)
			{
				melCatwalk = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/ShipCatwalk1.prefab"), melShip.transform.position, melShip.transform.rotation, melShip.transform);
				melCatwalk.name = "Catwalk1";
				Move("OutsideShip", new Vector3(-4.2f, 2.2f, 0.1f));
				Move("OutsideShip (1)", new Vector3(5.5f, 4, -4));
				Move("OutsideShip (2)", new Vector3(5.5f, 4, 6));
				Move("OutsideShip (3)", new Vector3(-3.5f, 5, 1));
				Size("OutsideShip (1)", new Vector3(23, 10, 1));
				Size("OutsideShip (2)", new Vector3(23, 10, 1));
				Size("OutsideShip (3)", new Vector3(5, 1, 8));
				GameObject.Find("LorrolorShip/Catwalk1/Catwalk").GetComponent<MeshRenderer>().materials = new Material[] { palette[0] };
			}
			else
			{
				melCatwalk = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/ShipCatwalk0.prefab"), melShip.transform.position, melShip.transform.rotation, melShip.transform);
				melCatwalk.name = "Catwalk1";
				Move("OutsideShip", new Vector3(-4.2f, 2.2f, 0.1f));
				Move("OutsideShip (1)", new Vector3(7, 4, -4));
				Move("OutsideShip (2)", new Vector3(7, 4, 6));
				Move("OutsideShip (3)", new Vector3(-2, 5, 1));
				Size("OutsideShip (1)", new Vector3(20, 10, 1));
				Size("OutsideShip (2)", new Vector3(20, 10, 1));
				Size("OutsideShip (3)", new Vector3(2, 1, 8));
			}
		}
		// These _copy objects are only present in the scene when the flag is on; if one is
		// missing, the Move or Rotate helper simply skips it.
		if (HarmonyPatches.enabledCelestialTint)
		{
			if (HarmonyPatches.enabledWiderShip)
			{
				Move("MeterBoxDevice.001_copy", new Vector3(-3.1f, 1.2f, -6.1f));
				Move("OutsideShipRoom_copy", new Vector3(1.3f, 0.3f, -2.5f));
				Move("SideMachineryLeft_copy", new Vector3(-0.6f, 1.7f, -22.3f));
				Move("SideMachineryRight_copy", new Vector3(-2.7f, 2.2f, -6.3f));
				Move("ThrusterBackRight_copy", new Vector3(8.7f, 0.1f, -7.1f));
				Move("ThrusterFrontRight_copy", new Vector3(-0.9f, 0.1f, -7.1f));
				Move("ThrusterBackLeft_copy", new Vector3(8.7f, 0.1f, -21.4f));
				Move("ThrusterFrontLeft_copy", new Vector3(-0.9f, 0.1f, -21.4f));
				Rotate("SideMachineryLeft_copy", new Vector3(0, 90, 90));
			}
			else
			{
				Move("MeterBoxDevice.001_copy", new Vector3(-3.1f, 1.2f, -8.1f));
				Move("OutsideShipRoom_copy", new Vector3(1.3f, 0.3f, -5.5f));
				Move("SideMachineryRight_copy", new Vector3(-2.7f, 2.2f, -9.3f));
				Move("ThrusterBackRight_copy", new Vector3(8.7f, 0.1f, -10.1f));
				Move("ThrusterFrontRight_copy", new Vector3(-0.9f, 0.1f, -10.1f));
				Size("OutsideShipRoom_copy", new Vector3(1, 2, 1));
			}
			Move("ShipLightsPost_copy", new Vector3(7.6f, 6.2f, -16.8f));
		}
		// Runs for both layouts. It hides the stock catwalk, rails, lights and insulation that the
		// new shell replaces.
		Active("CatwalkShip", false);
		Active("CatwalkRailLining", false);
		Active("CatwalkRailLiningB", false);
		Active("CatwalkUnderneathSupports", false);
		Active("ShipRails", false);
		Active("ShipRailPosts", false);
		Active("Environment/HangarShip/Railing", false);
		Active("LeavingShip (6)", false);
		Active("Light", false);
		Active("Light (3)", false);
		Active("Environment/HangarShip/Pipework2.002", false);
		Active("WallInsulator", false);
		Active("WallInsulator2", false);
		Move("Cube.005", new Vector3(0, 3, -4));
		Move("Cube.006", new Vector3(0.5f, 3, -4));
		Move("ShipLightsPost", new Vector3(0, 5, 0));
		Size("LeavingShip (3)", new Vector3(22, 12.2f, 0.8f));
		// Setting transform.parent keeps the magnet's world pose, so it stays where the Move above
		// put it while now following MagnetAnim.
		Parent("GiantCylinderMagnet", "MagnetAnim");

		// The whole material pass shares one try. The first missing child or short material array
		// stops every assignment after it, and the shell keeps its prefab materials from that
		// point on.
		try
		{
			GameObject.Find("LorrolorShip/Catwalk0").GetComponent<MeshRenderer>().materials = new Material[] { palette[0] };
			GameObject.Find("LorrolorShip/Catwalk1/Detail").GetComponent<MeshRenderer>().materials = new Material[] { palette[1] };
			// Each array's order maps to the mesh's submesh indices, so slot i colours submesh i
			// and the array length sets how many submeshes get a material.
			if (TwoStoryShipConfig.fancyShip.Value)
			{
				// The fancy style paints wood (palette[5]) and the fancy wall (palette[4]) onto
				// the colour slots, and keeps stockMaterials[0] as the base of the walls, floor
				// and roof.
				GameObject.Find("LorrolorShip/Detail").GetComponent<MeshRenderer>().materials = new Material[] { palette[5], palette[4], palette[2], palette[1], stockMaterials[1] };
				GameObject.Find("LorrolorShip/Floor0").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], palette[5], stockMaterials[0], palette[5] };
				GameObject.Find("LorrolorShip/Roof0").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], palette[5], stockMaterials[0], palette[5] };
				GameObject.Find("LorrolorShip/Roof1").GetComponent<MeshRenderer>().materials = new Material[] { palette[5] };
				GameObject.Find("LorrolorShip/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], palette[4], stockMaterials[0], palette[4] };
				GameObject.Find("LorrolorShip/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], palette[4], stockMaterials[0], palette[4] };
				GameObject.Find("LorrolorShip/Wall2").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], palette[4], stockMaterials[0], palette[4] };
				GameObject.Find("LorrolorShip/Wall3").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], palette[4] };
				// These two surfaces are tagged Wood.
				GameObject.Find("LorrolorShip/Detail").tag = "Wood";
				GameObject.Find("LorrolorShip/Floor0").tag = "Wood";
				if (HarmonyPatches.enabledWiderShip)
				{
					// The window prefab is placed at the shell's pose but under its parent, so it
					// is a sibling of LorrolorShip, not a child.
					GameObject Window = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/WindowWider.prefab"), melShip.transform.position, melShip.transform.rotation, melShip.transform.parent);
					Window.name = "Windows";
					foreach (Transform child in Window.transform)
					{
						child.gameObject.GetComponent<MeshRenderer>().materials = new Material[] { palette[1] };
					}
					// The Detail mesh is swapped for the bundle's fancy variant that matches the
					// layout width.
					GameObject.Find("LorrolorShip/Detail").GetComponent<MeshFilter>().mesh = Plugin.bundle.LoadAsset<Mesh>("Assets/WelroTro/Mesh/ShipFancyWider0NoClip.mesh");
				}
				else
				{
					GameObject Window = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/Window.prefab"), melShip.transform.position, melShip.transform.rotation, melShip.transform.parent);
					Window.name = "Windows";
					foreach (Transform child in Window.transform)
					{
						child.gameObject.GetComponent<MeshRenderer>().materials = new Material[] { palette[1] };
					}
					GameObject.Find("LorrolorShip/Detail").GetComponent<MeshFilter>().mesh = Plugin.bundle.LoadAsset<Mesh>("Assets/WelroTro/Mesh/ShipFancy0NoClip.mesh");
					// Only the narrow fancy case moves the door panel again. In the wider layout
					// it keeps the position and rotation set earlier.
					Move("HangarDoorButtonPanel", new Vector3(-5.55f, 2.2f, -9.1f));
				}
			}
			else
			{
				// The plain style uses only stock interior materials plus the bundle rubber in
				// Detail slot 3: slot 1 for walls and roof, slot 2 for the floor.
				GameObject.Find("LorrolorShip/Detail").GetComponent<MeshRenderer>().materials = new Material[] { palette[1], stockMaterials[1], stockMaterials[2], palette[2], stockMaterials[2] };
				GameObject.Find("LorrolorShip/Floor0").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], stockMaterials[2], stockMaterials[0], stockMaterials[2] };
				GameObject.Find("LorrolorShip/Roof0").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], stockMaterials[1], stockMaterials[0], stockMaterials[1] };
				GameObject.Find("LorrolorShip/Roof1").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[1] };
				GameObject.Find("LorrolorShip/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], stockMaterials[1], stockMaterials[0], stockMaterials[1] };
				GameObject.Find("LorrolorShip/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], stockMaterials[1], stockMaterials[0], stockMaterials[1] };
				GameObject.Find("LorrolorShip/Wall2").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], stockMaterials[1], stockMaterials[0], stockMaterials[1] };
				GameObject.Find("LorrolorShip/Wall3").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], stockMaterials[1] };
			}
		}
		catch { }

		// Optional third floor, stacked on the shell.
		if (TwoStoryShipConfig.floor3.Value)
		{
			GameObject melShip2;
			if (HarmonyPatches.enabledWiderShip)
			{
				// Spawned at the position of LorrolorShip but parented to LorrolorShip's parent, so
				// it is not moved along with LorrolorShip.
				melShip2 = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/ShipWiderFloor2.prefab"), GameObject.Find("LorrolorShip").transform.position, melShip.transform.rotation, melShip.transform.parent);
				// The wider third-floor lights are cloned from the renamed second-floor set, 220
				// up and 530 further on Z: 433 becomes 963, and for the lamps 500 becomes 1030.
				Create("2StoryLight0", "3StoryLight0", new Vector3(850, 220, 963));
				Create("2StoryLight0", "3StoryLight1", new Vector3(-600, 220, 963));
				Create("2StorySpotlight0", "3StorySpotlight0", new Vector3(850, 220, 963));
				Create("2StorySpotlight0", "3StorySpotlight1", new Vector3(-600, 220, 963));
				Create("HangingLamp (3)", "3StoryLamp0", new Vector3(850, 220, 1030));
				Create("HangingLamp (3)", "3StoryLamp1", new Vector3(-600, 220, 1030));
				// OutsideShipRoom0 is the clone made in the wider branch. Its Y scale of 2
				// stretches it to cover the extra floor.
				Size("OutsideShipRoom0", new Vector3(1, 2, 1));
				Size("OutsideShipRoom0_copy", new Vector3(1, 2, 1));
			}
			else
			{
				melShip2 = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/ShipFloor2.prefab"), GameObject.Find("LorrolorShip").transform.position, melShip.transform.rotation, melShip.transform.parent);
				// The narrow third-floor lights are cloned from stock lights again and sit 500
				// further on Z than the second floor: 500 becomes 1000, and 315 becomes 815.
				Create("Area Light (3)", "3StoryLight2", new Vector3(800, 0, 1000));
				Create("Area Light (3)", "3StoryLight3", new Vector3(-600, 0, 1000));
				Create("Area Light (7)", "3StorySpotlight2", new Vector3(800, 0, 815));
				Create("Area Light (7)", "3StorySpotlight3", new Vector3(-600, 0, 815));
				Create("HangingLamp (2)", "3StoryLamp2", new Vector3(800, 0, 1000));
				Create("HangingLamp (2)", "3StoryLamp3", new Vector3(-600, 0, 1000));
				Size("OutsideShipRoom", new Vector3(1, 3, 1));
				Size("OutsideShipRoom_copy", new Vector3(1, 3, 1));
			}
			// The roof and the light post move up by 5 units to sit above the added floor; the
			// light post goes from Y 5 to Y 10.
			Move("LorrolorShip/Roof0", new Vector3(0, 0, 5));
			Move("ShipLightsPost", new Vector3(0, 10, 0));
			Move("ShipLightsPost_copy", new Vector3(7.6f, 11.2f, -16.8f));
			// The rename must come before the LorrolorShipFloor2/... path lookups below.
			melShip2.name = "LorrolorShipFloor2";
			try
			{
				if (TwoStoryShipConfig.fancyShip.Value)
				{
					// The frame clones are shifted 5 units on Z, the same step the roof moved. If
					// the frames are not in the shell, Create does nothing.
					Create("MelWinFrame0", "MelWinFrame5", new Vector3(0, 0, 5));
					Create("MelWinFrame2", "MelWinFrame6", GameObject.Find("MelWinFrame2").transform.localPosition + new Vector3(0, 0, 5));
					GameObject.Find("LorrolorShipFloor2/Floor0").GetComponent<MeshRenderer>().materials = new Material[] { palette[5], palette[5] };
					GameObject.Find("LorrolorShipFloor2/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], palette[4], stockMaterials[0], palette[4] };
					GameObject.Find("LorrolorShipFloor2/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], palette[4], stockMaterials[0], palette[4] };
					GameObject.Find("LorrolorShipFloor2/Wall2").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], palette[4] };
					GameObject.Find("LorrolorShipFloor2/Wall3").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], palette[4] };
					GameObject.Find("LorrolorShipFloor2/Detail").GetComponent<MeshRenderer>().materials = new Material[] { palette[5], palette[4], palette[1] };
					GameObject.Find("LorrolorShipFloor2/Detail").tag = "Wood";
					GameObject.Find("LorrolorShipFloor2/Floor0").tag = "Wood";
					if (HarmonyPatches.enabledWiderShip)
						GameObject.Find("LorrolorShipFloor2/Detail").GetComponent<MeshFilter>().mesh = Plugin.bundle.LoadAsset<Mesh>("Assets/WelroTro/Mesh/ShipFancyWider0NoClip1.mesh");
				}
				else
				{
					GameObject.Find("LorrolorShipFloor2/Floor0").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[2], stockMaterials[2] };
					GameObject.Find("LorrolorShipFloor2/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], stockMaterials[1], stockMaterials[0], stockMaterials[1] };
					GameObject.Find("LorrolorShipFloor2/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], stockMaterials[1], stockMaterials[0], stockMaterials[1] };
					GameObject.Find("LorrolorShipFloor2/Wall2").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], stockMaterials[1] };
					GameObject.Find("LorrolorShipFloor2/Wall3").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], stockMaterials[1] };
					GameObject.Find("LorrolorShipFloor2/Detail").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[2], stockMaterials[1], palette[1] };
				}
			}
			catch { }
			try
			{
				// These are read after the material pass, so they follow the chosen style: wood
				// and FancyWall in the fancy style, stock floor and wall slots in the plain one.
				Material[] lowerMaterials = { GameObject.Find("LorrolorShip/Floor0").GetComponent<MeshRenderer>().materials[1], GameObject.Find("LorrolorShip/Wall0").GetComponent<MeshRenderer>().materials[1] };
				// Each enabled window turns the third floor's extra slots into glass, while its
				// base keeps the second floor's look.
				if (TwoStoryShipConfig.floorWindow3FloorOn.Value)
					GameObject.Find("LorrolorShipFloor2/Floor0").GetComponent<MeshRenderer>().materials = new Material[] { lowerMaterials[0], palette[3] };
				if (TwoStoryShipConfig.frontWindow3FloorOn.Value)
					GameObject.Find("LorrolorShipFloor2/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], lowerMaterials[1], palette[3], palette[3] };
				if (TwoStoryShipConfig.leftWindow3FloorOn.Value)
					GameObject.Find("LorrolorShipFloor2/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { stockMaterials[0], lowerMaterials[1], palette[3], palette[3] };
			}
			catch { }
		}
		// "#ffffff" means no tint, and so does a value that does not parse. Color temperature is
		// turned off so the chosen colour is not altered by it.
		if (TwoStoryShipConfig.colorLights.Value != "#ffffff" && ColorUtility.TryParseHtmlString(TwoStoryShipConfig.colorLights.Value, out Color lightColor))
		{
			// Only direct children of ShipElectricLights are tinted, and children without a Light
			// component are skipped.
			foreach (Transform child in GameObject.Find("Environment/HangarShip/ShipElectricLights").transform)
			{
				Light light = child.GetComponent<Light>();
				if (light != null)
				{
					light.useColorTemperature = false;
					light.color = lightColor;
				}
			}
		}
		// The coroutine runs on StartOfRound.Instance because this static method has no component
		// of its own. ShipSetup continues at once, so shipBounds is set before any window work.
		if (HarmonyPatches.enabledShipWindow) StartOfRound.Instance.StartCoroutine(ShipWindowSetup());
		else
		{
			// Read before any window edits, so every wall reuses Wall0's first two slots as
			// its base.
			Material[] wallMaterials = GameObject.Find("LorrolorShip/Wall0").GetComponent<MeshRenderer>().materials;
			// Each enabled window keeps Wall0's first two slots as the solid frame and puts glass
			// in slots 2 and 3.
			if (TwoStoryShipConfig.frontWindowOn.Value)
			{
				GameObject.Find("LorrolorShip/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { wallMaterials[0], wallMaterials[1], palette[3], palette[3] };
			}
			if (TwoStoryShipConfig.rightWindowOn.Value)
			{
				GameObject.Find("LorrolorShip/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { wallMaterials[0], wallMaterials[1], palette[3], palette[3] };
			}
			if (TwoStoryShipConfig.leftWindowOn.Value)
			{
				GameObject.Find("LorrolorShip/Wall2").GetComponent<MeshRenderer>().materials = new Material[] { wallMaterials[0], wallMaterials[1], palette[3], palette[3] };
			}
			// The stock interior is hidden last because everything above that reads its materials
			// or pose needs it active. Plane.001 is shrunk to zero scale, not deactivated.
			foreach (Transform child in GameObject.Find("Environment/HangarShip").transform)
			{
				if (child.name == "ShipInside")
				{
					Active(child.gameObject.name, false);
				}
				else if (child.name == "Plane.001")
				{
					child.localScale = new Vector3(0, 0, 0);
				}
			}
		}
		// This lookup has no try, so a missing ShipBounds child or collider raises an exception to
		// the caller.
		StartOfRound.Instance.shipBounds = GameObject.Find("LorrolorShip/ShipBounds").GetComponent<BoxCollider>();
	}
	/// <summary>
	/// Coroutine started by ShipSetup when enabledShipWindow is set. For each of Window1, Window2
	/// and Window3 it either adopts an existing window into LorrolorShip, makes the matching wall
	/// slots invisible and clones copies for the upper floors, or, when there is no window, refills
	/// those slots with solid materials; last, it hides the stock interior.
	/// </summary>
	public static IEnumerator ShipWindowSetup()
	{
		// Waits roughly one frame's length, taken from the current deltaTime, before any renderer
		// is read.
		yield return new WaitForSeconds(1 * Time.deltaTime);
		Material invis = Plugin.bundle.LoadAsset<Material>("Assets/WelroTro/Material/Invis.mat");
		Material glass = Plugin.bundle.LoadAsset<Material>("Assets/WelroTro/Material/Glass.mat");
		// These snapshots are taken before any edit, so each rebuilt array reuses the original
		// first slots. They need at least two entries for Wall0 and Floor0 and four for Detail.
		Material[] matRef = GameObject.Find("LorrolorShip/Wall0").GetComponent<MeshRenderer>().materials;
		Material[] matRef0 = GameObject.Find("LorrolorShip/Detail").GetComponent<MeshRenderer>().materials;
		Material[] matRef1 = GameObject.Find("LorrolorShip/Floor0").GetComponent<MeshRenderer>().materials;
		// Glass defaults to the bundle material. It is replaced by Window3's first material if
		// Window3 exists, otherwise by an object named Glass; if both lookups fail, the bundle
		// glass stays.
		try
		{
			glass = GameObject.Find("Window3").GetComponent<MeshRenderer>().materials[0];
		}
		catch
		{
			try
			{
				glass = GameObject.Find("Glass").GetComponent<MeshRenderer>().materials[0];
			}
			catch { }
		}
		// A window that is found but not yet under LorrolorShip gets adopted. Its wall slots are
		// set to invis, so the cut-out shows the window instead of the bundle glass. When there is
		// no window, the slots are refilled with solid materials.
		if (GameObject.Find("LorrolorShip/Window1") == null && GameObject.Find("Window1") != null)
		{
			// If Window1 already sits under LorrolorShip, neither branch runs, so a second pass
			// neither adopts it again nor resets the walls.
			GameObject.Find("LorrolorShip/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], invis, invis };
			GameObject.Find("LorrolorShip/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], invis, invis };
			// Window1 is re-parented and rotated before it is cloned, so its clones land under
			// LorrolorShip and start with the 21 degree tilt.
			Parent("Window1", "LorrolorShip");
			Rotate("Window1", new Vector3(0, 0, 21));
			if (HarmonyPatches.enabledWiderShip)
			{
				// 2StoryWindow1 keeps the tilt. 2StoryWindow0 is rotated later and resized here to
				// fit the side opening.
				Create("Window1", "2StoryWindow0", new Vector3(-7.3f, 2.9f, 6.5f));
				Create("Window1", "2StoryWindow1", new Vector3(3.4f, 9.55f, 6.4f));
				Move("Window1", new Vector3(3.4f, 9.55f, 1.4f));
				Size("2StoryWindow0", new Vector3(5.2f, 0.5f, 1.3f));
				if (TwoStoryShipConfig.floor3.Value)
				{
					// Each third-floor copy sits 5 units further on Z than its second-floor twin,
					// so 6.5 becomes 11.5 and 6.4 becomes 11.4. This matches the 5-unit roof shift
					// in ShipSetup.
					Create("2StoryWindow0", "2StoryWindow3", new Vector3(-7.3f, 2.9f, 11.5f));
					Create("Window1", "2StoryWindow4", new Vector3(3.4f, 9.55f, 11.4f));
					GameObject.Find("LorrolorShipFloor2/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], invis, invis };
					GameObject.Find("LorrolorShipFloor2/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], invis, invis };
				}
			}
			else
			{
				Create("Window1", "2StoryWindow0", new Vector3(-7.3f, 0.4f, 6.5f));
				Create("Window1", "2StoryWindow1", new Vector3(3.4f, 4.55f, 6.4f));
				Move("Window1", new Vector3(3.4f, 4.55f, 1.4f));
				Size("2StoryWindow0", new Vector3(2.9f, 0.5f, 1.2f));
				if (TwoStoryShipConfig.floor3.Value)
				{
					Create("2StoryWindow0", "2StoryWindow3", new Vector3(-7.3f, 0.4f, 11.5f));
					Create("Window1", "2StoryWindow4", new Vector3(3.4f, 4.55f, 11.4f));
					GameObject.Find("LorrolorShipFloor2/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], invis, invis };
					GameObject.Find("LorrolorShipFloor2/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], invis, invis };
				}
			}
			// 2StoryWindow3 is cloned from 2StoryWindow0 before this rotation runs, so it needs
			// its own Rotate. When the third floor is off, 2StoryWindow3 does not exist and that
			// call does nothing.
			Rotate("2StoryWindow0", new Vector3(0, 0, -90));
			Rotate("2StoryWindow3", new Vector3(0, 0, -90));
		}
		else if (GameObject.Find("Window1") == null)
		{
			// With no Window1 at all, slots 2 and 3 repeat the solid pair so the cut-out is
			// closed.
			GameObject.Find("LorrolorShip/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], matRef[0], matRef[1] };
			GameObject.Find("LorrolorShip/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], matRef[0], matRef[1] };
			if (TwoStoryShipConfig.floor3.Value)
			{
				GameObject.Find("LorrolorShipFloor2/Wall0").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], matRef[0], matRef[1] };
				GameObject.Find("LorrolorShipFloor2/Wall1").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], matRef[0], matRef[1] };
			}
		}

		if (GameObject.Find("LorrolorShip/Window2") == null && GameObject.Find("Window2") != null)
		{
			GameObject.Find("LorrolorShip/Wall2").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], invis, invis };
			Parent("Window2", "LorrolorShip");
			Rotate("Window2", new Vector3(0, 0, 0));
			// The clone's Y follows the layout, -7.15 when wider and -4.15 when narrow, and it
			// sits 5 units above Window2 on Z, 6.4 against 1.4.
			Create("Window2", "2StoryWindow2", new Vector3(5.9f, HarmonyPatches.enabledWiderShip ? -7.15f : -4.15f, 6.4f));
			if (HarmonyPatches.enabledWiderShip)
			{
				Move("Window2", new Vector3(5.9f, -7.15f, 1.4f));
			}
			else
			{
				Move("Window2", new Vector3(5.9f, -4.15f, 1.4f));
			}
		}
		else if (GameObject.Find("Window2") == null)
		{
			// Only the second-floor left wall is refilled here; the third floor has no Window2
			// counterpart.
			GameObject.Find("LorrolorShip/Wall2").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef[1], matRef[0], matRef[1] };
		}

		if (GameObject.Find("LorrolorShip/Window3") == null && GameObject.Find("Window3") != null)
		{
			// The floor window keeps Wall0's base slot and the floor's colour slot, and makes both
			// window slots invisible.
			GameObject.Find("LorrolorShip/Floor0").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef1[1], invis, invis };
			// Detail keeps its first four slots and only the fifth slot becomes invisible.
			GameObject.Find("LorrolorShip/Detail").GetComponent<MeshRenderer>().materials = new Material[] { matRef0[0], matRef0[1], matRef0[2], matRef0[3], invis };
			Parent("Window3", "LorrolorShip");
		}
		else if (GameObject.Find("Window3") == null)
		{
			GameObject.Find("LorrolorShip/Floor0").GetComponent<MeshRenderer>().materials = new Material[] { matRef[0], matRef1[1], matRef[0], matRef1[1] };
		}
		// The try covers layouts where LorrolorShipFloor2 does not exist. The glass used here is
		// whatever the fallback chain above chose.
		if (TwoStoryShipConfig.floorWindow3FloorOn.Value)
		{
			try
			{
				GameObject.Find("LorrolorShipFloor2/Floor0").GetComponent<MeshRenderer>().materials = new Material[] { matRef1[1], glass };
			}
			catch { }
		}
		// This is the same stock-interior hiding as ShipSetup's other branch, run here only after
		// the window work is finished.
		foreach (Transform child in GameObject.Find("Environment/HangarShip").transform)
		{
			if (child.name == "ShipInside")
			{
				Active(child.gameObject.name, false);
			}
			else if (child.name == "Plane.001")
			{
				child.localScale = new Vector3(0, 0, 0);
			}
		}
	}
	/// <summary>
	/// Swaps the ship's stock navmesh for a bundle prefab, moves the remaining stock collider cubes
	/// and the ladder to fit the layout, and refreshes the ladder off-mesh links. Any failure in
	/// the outer try ends the method without an error.
	/// </summary>
	public static void NavSetup()
	{
		try
		{
			Transform stockNavmesh = GameObject.Find("Environment/NavMeshColliders/PlayerShipNavmesh").transform;
			// The ship stays from moon to moon, so its navmesh is swapped only once.
			if (stockNavmesh.parent.Find("ShipNav(Clone)") != null || stockNavmesh.parent.Find("ShipWiderNav(Clone)") != null) return;
			GameObject navmesh;
			if (HarmonyPatches.enabledWiderShip)
			{
				// The new navmesh becomes a sibling of PlayerShipNavmesh at the same world
				// position, so both share one frame.
				navmesh = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/ShipWiderNav.prefab"), stockNavmesh.parent);
				navmesh.transform.position = stockNavmesh.position;
				Move("Environment/NavMeshColliders/PlayerShipNavmesh/Cube (10)", new Vector3(19.6f, -3.8f, 10.1f));
				Move("Environment/NavMeshColliders/PlayerShipNavmesh/Cube (11)", new Vector3(19.6f, -3.8f, -5.1f));
				Move("ShipLadder", new Vector3(24.9f, -4.8f, 12.7f));
				Size("Environment/NavMeshColliders/PlayerShipNavmesh/Cube (13)", new Vector3(0.8f, 5.7f, 16.5f));
				// Active can only reach Level2 if GameObject.Find can see it.
				if (TwoStoryShipConfig.floor3.Value)
				{
					Active("NavMeshColliders/PlayerShipNavmesh/Level2", true);
					Move("LorrolorLadder3/B", new Vector3(-8.1f, 9.5f, -3.6f));
					Move("NavMeshColliders/PlayerShipNavmesh/Roof0", new Vector3(0, 5, 0));
				}
			}
			else
			{
				navmesh = Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/WelroTro/Prefab/ShipNav.prefab"), stockNavmesh.parent);
				navmesh.transform.position = stockNavmesh.position;
				Move("Environment/NavMeshColliders/PlayerShipNavmesh/Cube (10)", new Vector3(19.6f, -3.8f, 7.1f));
				Move("Environment/NavMeshColliders/PlayerShipNavmesh/Cube (13)", new Vector3(28.1f, -3.8f, 3.2f));
				Move("ShipLadder", new Vector3(24.9f, -4.8f, 9.7f));
				Size("Environment/NavMeshColliders/PlayerShipNavmesh/Cube (13)", new Vector3(0.8f, 5.7f, 8.5f));
				if (TwoStoryShipConfig.floor3.Value)
				{
					Active("NavMeshColliders/PlayerShipNavmesh/Level2", true);
					Move("LorrolorLadder2/B", new Vector3(-8.1f, 14.5f, -3.6f));
					Move("NavMeshColliders/PlayerShipNavmesh/Roof0", new Vector3(0, 5, 0));
				}
			}
			try
			{
				// These three cubes are moved first and without any check, so they join the new
				// navmesh even if they carry a NavMeshModifier.
				GameObject.Find("Environment/NavMeshColliders/PlayerShipNavmesh/Cube (6)").transform.SetParent(navmesh.transform);
				GameObject.Find("Environment/NavMeshColliders/PlayerShipNavmesh/Cube (7)").transform.SetParent(navmesh.transform);
				GameObject.Find("Environment/NavMeshColliders/PlayerShipNavmesh/Cube (8)").transform.SetParent(navmesh.transform);
				// The loop runs backwards because each SetParent removes a child and shifts the
				// remaining indices down. Children with a NavMeshModifier stay behind and are
				// deactivated; all others move to the new navmesh.
				for (int i = stockNavmesh.childCount - 1; i >= 0; i--)
				{
					Transform child = stockNavmesh.GetChild(i);
					if (child.gameObject.GetComponent<NavMeshModifier>())
						child.gameObject.SetActive(false);
					else
						child.SetParent(navmesh.transform);
				}
			}
			catch { }
			// Off-mesh links are refreshed after their endpoints have been moved, so agents use
			// the new ladder positions. LorrolorLadder3 is optional.
			GameObject.Find("LorrolorLadder0").GetComponent<OffMeshLink>().UpdatePositions();
			// Ladders 0 to 2 have no try of their own, so a missing one throws into the outer
			// catch and skips the ladders after it.
			GameObject.Find("LorrolorLadder1").GetComponent<OffMeshLink>().UpdatePositions();
			GameObject.Find("LorrolorLadder2").GetComponent<OffMeshLink>().UpdatePositions();
			try { GameObject.Find("LorrolorLadder3").GetComponent<OffMeshLink>().UpdatePositions(); }
			catch { }
		}
		catch { }
	}
	/// <summary>
	/// Sets the local position of the first active object that matches the name or path. If the
	/// lookup finds nothing, the exception is swallowed and the call has no effect.
	/// </summary>
	private static void Move(string obj, Vector3 pos)
	{
		try
		{
			GameObject.Find(obj).transform.localPosition = pos;
		}
		catch { }
	}

	/// <summary>
	/// Replaces local Euler angles. A missing object is skipped the same way Move skips it.
	/// </summary>
	private static void Rotate(string obj, Vector3 rot)
	{
		try
		{
			GameObject.Find(obj).transform.localEulerAngles = rot;
		}
		catch { }
	}

	/// <summary>
	/// Sets local scale absolutely, not as a multiplier. A missing object is skipped.
	/// </summary>
	private static void Size(string obj, Vector3 scale)
	{
		try
		{
			GameObject.Find(obj).transform.localScale = scale;
		}
		catch { }
	}

	/// <summary>
	/// Clones obj under the same parent and places the clone at pos in local space.
	/// </summary>
	private static void Create(string obj, string name, Vector3 pos)
	{
		try
		{
			// The clone goes under the original's parent and takes its local rotation and scale,
			// and only its position is overwritten. If several objects share the name, Find picks
			// just one of them as the source.
			GameObject clone = Instantiate(GameObject.Find(obj), GameObject.Find(obj).transform.parent);
			clone.name = name;
			clone.transform.localPosition = pos;
		}
		catch { }
	}

	/// <summary>
	/// Because Find sees only active objects, a call with true can reach only an object that is
	/// already active; a call with false on a name that is already hidden does nothing.
	/// </summary>
	private static void Active(string obj, bool state)
	{
		try
		{
			GameObject.Find(obj).SetActive(state);
		}
		catch { }
	}

	/// <summary>
	/// Multiplies the light's range, not its intensity, so repeated calls compound: 10 times 4
	/// gives 40.
	/// </summary>
	private static void Brighten(string obj, float intensity)
	{
		try
		{
			GameObject.Find(obj).GetComponent<Light>().range *= intensity;
		}
		catch { }
	}

	/// <summary>
	/// Assigning transform.parent keeps the world pose. The call is skipped if either name is not
	/// found.
	/// </summary>
	private static void Parent(string obj, string parent)
	{
		try
		{
			GameObject.Find(obj).transform.parent = GameObject.Find(parent).transform;
		}
		catch { }
	}
}
