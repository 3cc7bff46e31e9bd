/*
 * Adds config entries and buttons to the LethalConfig in-game menu only when that mod is loaded.
 * CompatibleDependencyAttribute.Init finds Initialize by reflection and runs it, which sets
 * Enabled. Each public Add method returns early while Enabled is false and only otherwise calls a
 * private method that touches LethalConfig types. The Register extensions forward to the matching
 * Add method and return the entry, so they can be chained where the entry is created.
 */
using System;
using BepInEx.Configuration;
using LethalConfig;
using LethalConfig.ConfigItems;
using LethalConfig.ConfigItems.Options;
using UnityEngine;

namespace Alnolin
{
	internal static class LethalConfigUtils
	{
		// Lethal Config checks
		internal const string GUID = "ainavt.lc.lethalconfig"; // Used to register with [CompatibleDependency]
		/// <summary>
		/// Gates every Add method; Initialize sets it and nothing here clears it.
		/// </summary>
		internal static bool Enabled; // Purely for personal use

		/// <summary>
		/// Must stay private static and keep this exact name, because it is looked up by reflection
		/// as a non-public static method named Initialize; renaming it silently skips the call.
		/// </summary>
		private static void Initialize() // Called by CompatibilityUtils if GUID is present at contentloading time
		{
			Enabled = true;
			Debug.Log("Compatibility initialized for Lethal Config.");
		}

		// Extensions
		public static ConfigEntry<int> Register(this ConfigEntry<int> entry, int min, int max, bool requireRestart = false)
		{
			// The slider form bounds the menu control to min..max, whereas the overload without
			// bounds uses a plain int input field.
			AddSlider(entry, min, max, requireRestart);
			return entry;
		}

		public static ConfigEntry<int> Register(this ConfigEntry<int> entry, bool requireRestart = false)
		{
			AddInt(entry, requireRestart);
			return entry;
		}

		public static ConfigEntry<bool> Register(this ConfigEntry<bool> entry, bool requireRestart = false)
		{
			AddToggle(entry, requireRestart);
			return entry;
		}

		public static ConfigEntry<string> Register(this ConfigEntry<string> entry, bool requireRestart = false)
		{
			AddTextInput(entry, requireRestart);
			return entry;
		}

		// Internal functions
		public static void AddSlider(ConfigEntry<int> entry, int min, int max, bool requireRestart = false)
		{
			// Returning here means the Internal method, whose body uses LethalConfig types, is
			// never compiled or run without the mod.
			if (!Enabled)
			{
				return;
			}

			AddSliderInternal(entry, min, max, requireRestart);
		}

		public static void AddInt(ConfigEntry<int> entry, bool requireRestart = false)
		{
			if (!Enabled)
			{
				return;
			}

			AddIntInternal(entry, requireRestart);
		}

		public static void AddToggle(ConfigEntry<bool> entry, bool requireRestart = false)
		{
			if (!Enabled)
			{
				return;
			}

			AddToggleInternal(entry, requireRestart);
		}

		public static void AddTextInput(ConfigEntry<string> entry, bool requireRestart = false)
		{
			if (!Enabled)
			{
				return;
			}

			AddTextInputInternal(entry, requireRestart);
		}

		public static void AddButton(Action buttonAction,
			string section,
			string name,
			string description,
			string buttonText)
		{
			if (!Enabled)
			{
				return;
			}

			AddButtonInternal(buttonAction, section, name, description, buttonText);
		}

		// Lethal Config touches, DO NOT USE THESE IN CODE un-less you're sure LethalConfig is active. Don't even mess with these.
		private static void AddSliderInternal(ConfigEntry<int> entry, int min, int max, bool requireRestart = false)
		{
			IntSliderConfigItem intSlider = new IntSliderConfigItem(entry,
				new IntSliderOptions
				{
					RequiresRestart = requireRestart,
					Min = min,
					Max = max
				});

			LethalConfigManager.AddConfigItem(intSlider);
		}

		private static void AddIntInternal(ConfigEntry<int> entry, bool requireRestart = false)
		{
			IntInputFieldConfigItem intField = new IntInputFieldConfigItem(entry, requireRestart);
			LethalConfigManager.AddConfigItem(intField);
		}

		private static void AddToggleInternal(ConfigEntry<bool> entry, bool requireRestart = false)
		{
			BoolCheckBoxConfigItem boolCheckBoxConfigItem = new BoolCheckBoxConfigItem(entry, requireRestart);
			LethalConfigManager.AddConfigItem(boolCheckBoxConfigItem);
		}

		private static void AddTextInputInternal(ConfigEntry<string> entry, bool requireRestart = false)
		{
			TextInputFieldConfigItem textInput = new TextInputFieldConfigItem(entry, requireRestart);
			LethalConfigManager.AddConfigItem(textInput);
		}

		private static void AddButtonInternal(Action buttonAction,
			string section,
			string name,
			string description,
			string buttonText)
		{
			// Wrapping the action in a lambda tolerates a null buttonAction; pressing the button
			// then does nothing.
			GenericButtonConfigItem button = new GenericButtonConfigItem(section,
				name,
				description,
				buttonText,
				() => buttonAction?.Invoke());

			LethalConfigManager.AddConfigItem(button);
		}
	}
}
