/*
 * Constant identity strings used by the plugin attribute and Harmony instance.
 */
namespace StatueThingy;

public static class MyPluginInfo {
	public const string PLUGIN_GUID = $"ZaldaNix.StatueThingy";
	public const string PLUGIN_NAME = $"StatueThingy";
	public const string PLUGIN_VERSION = $"1.0.0";
}
