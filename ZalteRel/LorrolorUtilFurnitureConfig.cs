/*
 * Binds every tunable of the furniture pack to the BepInEx config file under the sections Store
 * Toggle, Fire Exit, Prices and Loot. SetupConfig must run before any Value is read. Plugin.Awake
 * calls it first and reads the toggles and prices once at load, while the two loot entries are
 * read by the Harmony patches at each level and hour. Bind returns the value already stored when
 * the key exists in the file, so the defaults apply only to a fresh file.
 */
using BepInEx.Configuration;

public static class LorrolorUtilFurnitureConfig
{
    //Store
    public static ConfigEntry<bool> alwaysStock;
    /// <summary>
    /// When false, the fire exit at unlockable index 3 is neither given a network prefab nor
    /// registered.
    /// </summary>
    public static ConfigEntry<bool> fireExit0Enable;
    public static ConfigEntry<bool> wallEnable;
    /// <summary>
    /// Gates only the unlockable at index 18; the other tree and fern variants are registered
    /// regardless.
    /// </summary>
    public static ConfigEntry<bool> xmasEnable;
    //Fire Exit
    public static ConfigEntry<int> fireExit0Type;
    //Prices
    public static ConfigEntry<int> workshop0Cost;
    /// <summary>
    /// Also used as the price of the unlockable at index 20.
    /// </summary>
    public static ConfigEntry<int> workTable0Cost;
    public static ConfigEntry<int> cabinetWide0Cost;
    public static ConfigEntry<int> gate0Cost;
    /// <summary>
    /// Shared by the three door unlockables at indexes 5 to 7, while wall0Cost prices the four
    /// walls at 8 to 11.
    /// </summary>
    public static ConfigEntry<int> door0Cost;
    public static ConfigEntry<int> wall0Cost;
    public static ConfigEntry<int> fireExit0Cost;
    public static ConfigEntry<int> bedTwin0Cost;
    /// <summary>
    /// Prices all three tree unlockables, at indexes 13, 14 and 18.
    /// </summary>
    public static ConfigEntry<int> treeBig0Cost;
    public static ConfigEntry<int> benchTable0Cost;
    /// <summary>
    /// Prices both fern unlockables, at indexes 16 and 17.
    /// </summary>
    public static ConfigEntry<int> fern0Cost;
    public static ConfigEntry<int> fireplaceCost;
    //Loot
    public static ConfigEntry<int> treeLootChance;
    /// <summary>
    /// Not a percent on its own: it is multiplied by the Christmas tree's child count. Example: 5
    /// children and an influence of 20 give a threshold of 100, which every roll passes.
    /// </summary>
    public static ConfigEntry<int> xmasLootChance;

    public static void SetupConfig(ConfigFile config)
    {
        // When false, Plugin clears alwaysInStock on every unlockable and registers them with
        // store type 2 instead of 1.
        alwaysStock = config.Bind("Store Toggle",
            "Items Always In Stock",
            true,
            "Toggle if furniture is always in stock, or put into rotation.");
        fireExit0Enable = config.Bind("Store Toggle",
            "Enable Fire Exit",
            true,
            "Toggle buyable fire exit.");
        wallEnable = config.Bind("Store Toggle",
            "Enable Walls",
            true,
            "Toggle buyable walls.");
        xmasEnable = config.Bind("Store Toggle",
            "Enable XMAS Decor",
            true,
            "Toggle XMAS decor.");
        // Plugin reads 1 as the prefab under FireExit0/Exit and 2 as the one under
        // FireExit0/Entrance; 0 or any other value keeps the prefab stored in the asset.
        fireExit0Type = config.Bind("Fire Exit",
            "Fire Exit Type",
            0,
            "Toggle fire exit mode. 0 for both enter and exit, 1 for only enter, 2 for only exit.");
        workshop0Cost = config.Bind("Prices",
            "Workshop 1 Cost",
            100,
            "Modify the price for Workshop 1.");
        workTable0Cost = config.Bind("Prices",
            "Work Table 1 Cost",
            60,
            "Modify the price for Work Table 1.");
        cabinetWide0Cost = config.Bind("Prices",
            "Wide Cabinet Cost",
            50,
            "Modify the price for Wide Cabinet.");
        gate0Cost = config.Bind("Prices",
            "Gate Costs",
            50,
            "Modify the price for the gates.");
        door0Cost = config.Bind("Prices",
            "Door Costs",
            50,
            "Modify the price for the doors.");
        wall0Cost = config.Bind("Prices",
            "Wall Costs",
            35,
            "Modify the price for the walls.");
        fireExit0Cost = config.Bind("Prices",
            "Fire Exit Cost",
            2000,
            "Modify the price for the fire exit.");
        bedTwin0Cost = config.Bind("Prices",
            "Twin Bed Cost",
            150,
            "Modify the price for the twin bed.");
        treeBig0Cost = config.Bind("Prices",
            "Large Tree",
            250,
            "Modify the price for large trees.");
        benchTable0Cost = config.Bind("Prices",
            "Bench Table",
            70,
            "Modify the price for bench tables.");
        fern0Cost = config.Bind("Prices",
            "Fern",
            40,
            "Modify the price for ferns.");
        fireplaceCost = config.Bind("Prices",
            "Fireplace",
            100,
            "Modify the price for the fireplace.");
        // Compared against each hourly roll per spawn point, so 0 disables tree drops and 99 or
        // more makes every point drop.
        treeLootChance = config.Bind("Loot",
            "Items From Trees Chance",
            2,
            "Modify the percent chance for beehives to fall out of buyable trees.");
        xmasLootChance = config.Bind("Loot",
            "XMAS Tree Ornament Influence",
            8,
            "Modify how much items placed on the tree increase the percent chance for gifts to spawn under it.");
    }

}
