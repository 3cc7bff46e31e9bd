/*
 * Sets up the farming and cooking mod when BepInEx loads it. Awake runs the assembly's load-time
 * initializer methods, stores the plugin instance, reads the config, applies Harmony patches, and
 * opens the asset bundle that ships beside the DLL. From that bundle it takes a furniture list and
 * a food list. Each furniture prefab is registered with the network and sold as a ship upgrade
 * priced from config, and each food item is registered with LethalLib. Static fields expose the
 * logger, bundle, lists and instance to the rest of the mod.
 */
using BepInEx;
using BepInEx.Logging;
using GameNetcodeStuff;
using HarmonyLib;
using LethalLib.Modules;
using System.IO;
using System.Linq;
using System.Reflection;
using Unity.Netcode;
using NetworkPrefabs = LethalLib.Modules.NetworkPrefabs;
using UnityEngine;

namespace NorteNor
{
    [BepInPlugin(GUID, NAME, VERSION)]
    [BepInDependency(LethalLib.Plugin.ModGUID)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Also serves as the Harmony instance id below, so the patches applied here are grouped
        /// under it.
        /// </summary>
        private const string GUID = "LorrolorDorritro.FarmAndCook";
        private const string NAME = "LorrolorDorritro - Farming and Cooking Mod";
        private const string VERSION = "0.2.0";

        public static ManualLogSource LogSource;

        public static AssetBundle bundle;
        public static UnlockablesList unlockList; //unlockables from the asset bundle
        public static AllItemsList itemList; //items from the asset bundle
        /// <summary>
        /// Set in Awake, so it stays null until BepInEx has created this component.
        /// </summary>
        public static Plugin instance;

        private readonly Harmony harmony = new Harmony(GUID);
        void Awake()
        {
            // Scans every type for non-public methods marked RuntimeInitializeOnLoadMethod and
            // calls each one with no target or arguments, since Unity does not run such hooks
            // itself for an assembly loaded by the mod loader.
            var types = Assembly.GetExecutingAssembly().GetTypes();
            foreach (var type in types)
            {
                var methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                foreach (var method in methods)
                {
                    var attributes = method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false);
                    if (attributes.Length > 0)
                    {
                        method.Invoke(null, null);
                    }
                }
            }
            instance = this;

            // Must come before the registrations below, which read their prices from the config
            // entries set up here.
            LorrolorCookedConfig.SetupConfig(Config);

            LogSource = BepInEx.Logging.Logger.CreateLogSource(NAME);
            LogSource = base.Logger;
            harmony.PatchAll(typeof(global::HarmonyPatches));

            string sAssemblyFolderPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // The bundle file must sit in the same folder as the plugin DLL.
            string sUnityAssetBundlePath = Path.Combine(sAssemblyFolderPath, "lorrolorcooked");

            // If the file is absent, LoadFromFile returns null and the following LoadAsset call
            // throws, which stops the rest of Awake.
            bundle = AssetBundle.LoadFromFile(sUnityAssetBundlePath); //load assetbundle at path
            unlockList = bundle.LoadAsset<UnlockablesList>("Assets/LorrolorCooked/Asset/Furniture.asset"); //store all the unlockables in this assetbundle in unlockList
            itemList = bundle.LoadAsset<AllItemsList>("Assets/LorrolorCooked/Asset/Food.asset"); //store all the items in this assetbundle in itemList

            #region Unlockables

            // Each slot index is tied to one config price, so the Furniture asset must hold at
            // least nine entries in exactly this order. Registering the prefab lets the network
            // spawn it on all clients. Prices are read once here, so config changes take effect on
            // the next launch.
            NetworkPrefabs.RegisterNetworkPrefab(unlockList.unlockables[0].prefabObject); //grinder
            Unlockables.RegisterUnlockable(
                unlockList.unlockables[0],
                storeType: LethalLib.Modules.StoreType.ShipUpgrade, price: LorrolorCookedConfig.grinder0Cost.Value
            );

            NetworkPrefabs.RegisterNetworkPrefab(unlockList.unlockables[1].prefabObject); //crockpot
            Unlockables.RegisterUnlockable(
                unlockList.unlockables[1],
                storeType: LethalLib.Modules.StoreType.ShipUpgrade, price: LorrolorCookedConfig.crockpot0Cost.Value
            );

            NetworkPrefabs.RegisterNetworkPrefab(unlockList.unlockables[2].prefabObject); //carrot bed
            Unlockables.RegisterUnlockable(
                unlockList.unlockables[2],
                storeType: LethalLib.Modules.StoreType.ShipUpgrade, price: LorrolorCookedConfig.plotCarrot0Cost.Value
            );

            NetworkPrefabs.RegisterNetworkPrefab(unlockList.unlockables[3].prefabObject); //oven
            Unlockables.RegisterUnlockable(
                unlockList.unlockables[3],
                storeType: LethalLib.Modules.StoreType.ShipUpgrade, price: LorrolorCookedConfig.oven0Cost.Value
            );

            NetworkPrefabs.RegisterNetworkPrefab(unlockList.unlockables[4].prefabObject); //potato bed
            Unlockables.RegisterUnlockable(
                unlockList.unlockables[4],
                storeType: LethalLib.Modules.StoreType.ShipUpgrade, price: LorrolorCookedConfig.plotPotato0Cost.Value
            );

            NetworkPrefabs.RegisterNetworkPrefab(unlockList.unlockables[5].prefabObject); //wheat bed
            Unlockables.RegisterUnlockable(
                unlockList.unlockables[5],
                storeType: LethalLib.Modules.StoreType.ShipUpgrade, price: LorrolorCookedConfig.plotWheat0Cost.Value
            );

            NetworkPrefabs.RegisterNetworkPrefab(unlockList.unlockables[6].prefabObject); //grill
            Unlockables.RegisterUnlockable(
                unlockList.unlockables[6],
                storeType: LethalLib.Modules.StoreType.ShipUpgrade, price: LorrolorCookedConfig.grill0Cost.Value
            );

            NetworkPrefabs.RegisterNetworkPrefab(unlockList.unlockables[7].prefabObject); //fridge
            Unlockables.RegisterUnlockable(
                unlockList.unlockables[7],
                storeType: LethalLib.Modules.StoreType.ShipUpgrade, price: LorrolorCookedConfig.fridge0Cost.Value
            );

            // Index 8 is a second oven variant, priced separately through oven1Cost.
            NetworkPrefabs.RegisterNetworkPrefab(unlockList.unlockables[8].prefabObject); //oven1 for purchase
            Unlockables.RegisterUnlockable(
                unlockList.unlockables[8],
                storeType: LethalLib.Modules.StoreType.ShipUpgrade, price: LorrolorCookedConfig.oven1Cost.Value
            );

            #endregion

            #region Items

            // Every entry in the Food asset is handled the same way, so adding a food to the asset
            // needs no change here.
            foreach (Item item in itemList.itemsList)
            {
                NetworkPrefabs.RegisterNetworkPrefab(item.spawnPrefab); //required
                Items.RegisterItem(item); //register item in registry
            }
            #endregion

        }
    }
}
