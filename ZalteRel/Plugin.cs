/*
 * Loads the furniture asset bundle and registers its unlockables with LethalLib when the BepInEx
 * plugin wakes, and defines a networked component that moves child objects from one parent to
 * another. Awake sets up the config first, applies the Harmony patches, then loads the bundle and
 * one UnlockablesList asset whose entries are addressed by fixed index. Each entry's prefab is
 * registered as a network prefab before the unlockable itself is registered. The config toggles
 * decide which groups are registered, their store type and their price.
 */
using HarmonyLib;
using BepInEx;
using BepInEx.Logging;
using LethalLib.Modules;
using UnityEngine;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using Unity.Netcode;
using NetworkPrefabs = LethalLib.Modules.NetworkPrefabs;

namespace ZalteRel
{
    /// <summary>
    /// Moves every direct child of oldParent under newParent except children on layer 26 and the
    /// child named ObjectPlacements, which stay where they are.
    /// </summary>
    public class ParentItems : NetworkBehaviour
{
    public Transform oldParent;
    public Transform newParent;
    public void ParentItem()
    {
        // The children are copied to a list first because changing a child's parent while
        // iterating the transform would alter the collection being walked.
        foreach (Transform t in oldParent.Cast<Transform>().ToList())
            {
                if (t.gameObject.layer != 26 && t.name != "ObjectPlacements")
                {
                    t.parent = newParent;
                }
            }
    }
}
    [BepInPlugin(GUID, NAME, VERSION)]
    [BepInDependency(LethalLib.Plugin.ModGUID)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Serves both as the BepInEx plugin id and as the Harmony instance id.
        /// </summary>
        private const string GUID = "LorrolorDorritro.furniturePack0";
        private const string NAME = "Lorrolor Dorritro - Furniture Pack 1";
        private const string VERSION = "0.3.0";

        private readonly Harmony harmony = new Harmony(GUID);

        public static ManualLogSource mls;

        public static AssetBundle bundle;

        /// <summary>
        /// Set in Awake, so it stays null until BepInEx has loaded the plugin.
        /// </summary>
        public static Plugin instance = null;

        private void Awake()
        {
            instance = this;
            // Must run before any config entry is read, including alwaysStock just below.
            LorrolorUtilFurnitureConfig.SetupConfig(Config);
            mls = BepInEx.Logging.Logger.CreateLogSource("LorrolorDorritro - Utility Furniture");
            mls = Logger;
            // Patches only the methods annotated in HarmonyPatches.
            harmony.PatchAll(typeof(HarmonyPatches));
            // The bundle file "zalterel" must sit next to this assembly. If it is missing,
            // LoadFromFile returns null and the next line fails.
            string bundlePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),"zalterel");
            bundle = AssetBundle.LoadFromFile(bundlePath);
            // Every index used below is a position in this list, so reordering the asset changes
            // which unlockable gets which price and toggle.
            UnlockablesList itemlist = bundle.LoadAsset<UnlockablesList>("Assets/LorrolorFurniture/Asset/Furniture.asset");
            // Stays 1 when every item is always in stock and becomes 2 otherwise; it is cast to
            // StoreType for every registration except the fire exit.
            ushort sType = 1;
            if (!LorrolorUtilFurnitureConfig.alwaysStock.Value)
            {
                sType = 2;
                foreach (UnlockableItem i in itemlist.unlockables)
                {
                    // Clears the flag on all entries, including ones that a disabled toggle leaves
                    // unregistered.
                    i.alwaysInStock = false;
                }
            }
            //Workshop 1
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[0].prefabObject);
            // This and the next ten registrations (indexes 0 to 2, 12 to 17, 19 and 20) run
            // regardless of the toggles.
            Unlockables.RegisterUnlockable(itemlist.unlockables[0], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.workshop0Cost.Value);
            //WorkTable 1
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[1].prefabObject);
            Unlockables.RegisterUnlockable(itemlist.unlockables[1], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.workTable0Cost.Value);
            //DresserWide 0
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[2].prefabObject);
            Unlockables.RegisterUnlockable(itemlist.unlockables[2], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.cabinetWide0Cost.Value);
            //TwinBed 0
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[12].prefabObject);
            Unlockables.RegisterUnlockable(itemlist.unlockables[12], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.bedTwin0Cost.Value);
            //TreeBig 0
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[13].prefabObject);
            Unlockables.RegisterUnlockable(itemlist.unlockables[13], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.treeBig0Cost.Value);
            //TreeBig Xmas 0
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[14].prefabObject);
            // Uses the same tree price as index 13 and is registered whether or not xmasEnable is
            // set.
            Unlockables.RegisterUnlockable(itemlist.unlockables[14], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.treeBig0Cost.Value);
            //Bench Table 0
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[15].prefabObject);
            Unlockables.RegisterUnlockable(itemlist.unlockables[15], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.benchTable0Cost.Value);
            //Fern 0
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[16].prefabObject);
            Unlockables.RegisterUnlockable(itemlist.unlockables[16], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.fern0Cost.Value);
            //Fern Xmas 0
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[17].prefabObject);
            Unlockables.RegisterUnlockable(itemlist.unlockables[17], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.fern0Cost.Value);
            //Fireplace 0
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[19].prefabObject);
            Unlockables.RegisterUnlockable(itemlist.unlockables[19], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.fireplaceCost.Value);
            //ManequeWeightBench 0
            NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[20].prefabObject);
            // Prices the unlockable at index 20 with the work table cost.
            Unlockables.RegisterUnlockable(itemlist.unlockables[20], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.workTable0Cost.Value);
            if (LorrolorUtilFurnitureConfig.fireExit0Enable.Value)
            {
                //Fire Exit 0
                switch (LorrolorUtilFurnitureConfig.fireExit0Type.Value)
                {
                    // The prefab is replaced before registration, so both the network prefab and
                    // the unlockable refer to the swapped object.
                    case 1:
                        itemlist.unlockables[3].prefabObject = bundle.LoadAsset<GameObject>("Assets/LorrolorFurniture/Prefab/FireExit0/Exit/FireExit0.prefab");
                        break;
                    case 2:
                        itemlist.unlockables[3].prefabObject = bundle.LoadAsset<GameObject>("Assets/LorrolorFurniture/Prefab/FireExit0/Entrance/FireExit0.prefab");
                        break;
                }
                NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[3].prefabObject);
                // Always uses ShipUpgrade regardless of alwaysStock, with a default price of 2000.
                Unlockables.RegisterUnlockable(itemlist.unlockables[3], storeType: StoreType.ShipUpgrade, cost: LorrolorUtilFurnitureConfig.fireExit0Cost.Value);
            }
            // When false, the gate, the three doors and the four walls (indexes 4 to 11) are left
            // out entirely.
            if (LorrolorUtilFurnitureConfig.wallEnable.Value)
            {
                //GateBlue 0
                NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[4].prefabObject);
                Unlockables.RegisterUnlockable(itemlist.unlockables[4], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.gate0Cost.Value);
                //Door Sliding 0
                NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[5].prefabObject);
                Unlockables.RegisterUnlockable(itemlist.unlockables[5], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.door0Cost.Value);
                //Door Smooth 0
                NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[6].prefabObject);
                Unlockables.RegisterUnlockable(itemlist.unlockables[6], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.door0Cost.Value);
                //Door Wordless 0
                NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[7].prefabObject);
                Unlockables.RegisterUnlockable(itemlist.unlockables[7], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.door0Cost.Value);
                //Wall Smooth 0
                NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[8].prefabObject);
                Unlockables.RegisterUnlockable(itemlist.unlockables[8], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.wall0Cost.Value);
                //Wall Vanillads 0
                NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[9].prefabObject);
                Unlockables.RegisterUnlockable(itemlist.unlockables[9], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.wall0Cost.Value);
                //Wall Wireframe 0
                NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[10].prefabObject);
                Unlockables.RegisterUnlockable(itemlist.unlockables[10], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.wall0Cost.Value);
                //Wall TinyWindow 0
                NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[11].prefabObject);
                Unlockables.RegisterUnlockable(itemlist.unlockables[11], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.wall0Cost.Value);
            }
            if (LorrolorUtilFurnitureConfig.xmasEnable.Value)
            {
                //TreeBig Xmas 0
                NetworkPrefabs.RegisterNetworkPrefab(itemlist.unlockables[18].prefabObject);
                // Registered only when xmasEnable is set, unlike index 14, which carries the same
                // label and is always registered.
                Unlockables.RegisterUnlockable(itemlist.unlockables[18], storeType: (StoreType)sType, cost: LorrolorUtilFurnitureConfig.treeBig0Cost.Value);
            }
        }
    }
}
