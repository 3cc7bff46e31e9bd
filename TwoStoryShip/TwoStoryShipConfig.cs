/*
 * Declares the mod's user settings as static BepInEx config entries, all in the "Ship Setup"
 * section. SetupConfig binds them once from Plugin.Awake; until then every field is null. Other
 * code reads each entry's Value. Bind returns the value already stored in the config file if there
 * is one, and the given default otherwise.
 */
using BepInEx.Configuration;

public static class TwoStoryShipConfig
{
    public static ConfigEntry<bool> regenNav;
    /// <summary>
    /// Both moon lists are single comma-separated strings rather than lists, with each moon written
    /// as a number followed by a name, as in "220 Assurance".
    /// </summary>
    public static ConfigEntry<string> moonNoRegen;
    public static ConfigEntry<string> moonRegen;
    public static ConfigEntry<bool> fancyShip;
    public static ConfigEntry<string> colorLights;

    public static ConfigEntry<bool> frontWindowOn;
    public static ConfigEntry<bool> rightWindowOn;
    public static ConfigEntry<bool> leftWindowOn;

    public static ConfigEntry<bool> floor3;
    public static ConfigEntry<bool> floorWindow3FloorOn;
    public static ConfigEntry<bool> frontWindow3FloorOn;
    public static ConfigEntry<bool> leftWindow3FloorOn;

    public static ConfigEntry<bool> porch0On;

    /// <summary>
    /// Each Bind takes its section, key, default and description. Changing a key string creates a
    /// new entry in users' config files and drops the value they had stored under the old key.
    /// </summary>
    public static void SetupConfig(ConfigFile config)
    {
        // Defaults to true, so the navmesh is regenerated unless a user turns it off.
        regenNav = config.Bind("Ship Setup", "Regenerate Navmesh", true, "Toggles if navmesh is regenerated after vanilla and certain mods. If true, substantially less buggy, but some moons may load slower.");
        moonNoRegen = config.Bind("Ship Setup", "Navmesh Regen Blacklist", "44 Atlantica,46 Infernis,134 Oldred,154 Etern", "Listed moons will not regenerate navmesh, and attempt to create before vanilla (faster load, more buggy).");
        moonRegen = config.Bind("Ship Setup", "Navmesh Regen Whitelist", "220 Assurance,5 Embrion", "Listed moons will regenerate navmesh after vanilla (less buggy, slower load on some moons).");

        fancyShip = config.Bind("Ship Setup", "Enable Fancy Ship", false, "Toggles a more mansion-styled ship interior. Client-sided.");
        // Holds a colour as a hex string; the default "#ffffff" is white.
        colorLights = config.Bind("Ship Setup", "Light Colors", "#ffffff", "Customize ship light colors. Client-sided.");

        // Three separate toggles cover the second-floor windows, and all of them default to on.
        frontWindowOn = config.Bind("Ship Setup", "Enable Front Window", true, "Toggles front window. Overwritten if ShipWindows enabled.");
        rightWindowOn = config.Bind("Ship Setup", "Enable Right Windows", true, "Toggles right windows. Overwritten if ShipWindows enabled.");
        leftWindowOn = config.Bind("Ship Setup", "Enable Left Windows", true, "Toggles left windows. Overwritten if ShipWindows enabled.");

        // The third floor is off by default, while its three window toggles below default to on.
        floor3 = config.Bind("Ship Setup", "Enable Third Floor", false, "Toggles the addition of a third floor! (crazy)");
        floorWindow3FloorOn = config.Bind("Ship Setup", "Enable Third-Floor Floor Window", true, "Toggles front window on the third floor.");
        frontWindow3FloorOn = config.Bind("Ship Setup", "Enable Third-Floor Front Window", true, "Toggles front window on the third floor. Overwritten if ShipWindows enabled.");
        leftWindow3FloorOn = config.Bind("Ship Setup", "Enable Third-Floor Left Window", true, "Toggles Left window on the third floor. Overwritten if ShipWindows enabled.");

        // Defaults to off, so the front catwalk keeps its usual length unless a user enables it.
        porch0On = config.Bind("Ship Setup", "Enable Extended Front Porch", false, "Toggles extending the front catwalk. (Outside decoration WOW!)");
    }
}
