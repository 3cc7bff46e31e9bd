/*
 * Binds the mod's BepInEx settings, with defaults: nine purchase prices in the "Prices" section
 * and three per-hour growth chances in "Growth Chance". The static entries stay null until
 * SetupConfig has run with the plugin's ConfigFile, so readers such as the hour patch depend on it
 * being called first.
 */
using BepInEx.Configuration;

public static class LorrolorCookedConfig
{
    public static ConfigEntry<int> grinder0Cost;
    public static ConfigEntry<int> crockpot0Cost;
    public static ConfigEntry<int> oven0Cost;
    public static ConfigEntry<int> oven1Cost;
    public static ConfigEntry<int> grill0Cost;
    public static ConfigEntry<int> fridge0Cost;
    public static ConfigEntry<int> plotCarrot0Cost;
    public static ConfigEntry<int> plotPotato0Cost;
    public static ConfigEntry<int> plotWheat0Cost;
    /// <summary>
    /// Growth chances are whole percentages compared against Random.Range(0, 100) in
    /// HarmonyPatches.HourPatch. Example: 15 means a roll of 0 to 14 succeeds, a 15% chance each
    /// hour.
    /// </summary>
    public static ConfigEntry<int> carrotGrow;
    public static ConfigEntry<int> potatoGrow;
    public static ConfigEntry<int> wheatGrow;

    public static void SetupConfig(ConfigFile config)
    {
        // Bind returns the value already stored in the config file when the key exists, so these
        // defaults only apply to a new or missing entry.
        grinder0Cost = config.Bind("Prices", "Meat Grinder", 120, "Modify the price for the meat grinder.");
        crockpot0Cost = config.Bind("Prices", "Crockpot", 100, "Modify the price for the crockpot.");
        oven0Cost = config.Bind("Prices", "Mini Oven", 100, "Modify the price for the mini oven.");
        oven1Cost = config.Bind("Prices", "Oven", 200, "Modify the price for the oven.");
        grill0Cost = config.Bind("Prices", "Mini Grill", 100, "Modify the price for the grill.");
        fridge0Cost = config.Bind("Prices", "Fridge", 120, "Modify the price for the fridge.");
        plotCarrot0Cost = config.Bind("Prices", "Carrot Plot", 100, "Modify the price for carrot plots.");
        plotPotato0Cost = config.Bind("Prices", "Potato Plot", 100, "Modify the price for potato plots.");
        plotWheat0Cost = config.Bind("Prices", "Wheat Plot", 100, "Modify the price for wheat plots.");
        carrotGrow = config.Bind("Growth Chance", "Carrot", 10, "Modify the chance for carrots to progress growing phase per hour.");
        potatoGrow = config.Bind("Growth Chance", "Potato", 15, "Modify the chance for potatoes to progress growing phase per hour.");
        wheatGrow = config.Bind("Growth Chance", "Wheat", 20, "Modify the chance for wheat to progress growing phase per hour.");
    }
}
