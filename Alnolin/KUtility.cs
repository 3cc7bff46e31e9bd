/*
 * Groups small helpers: a component on a fresh GameObject that can outlive scene loads, Input
 * System keyboard polling, this assembly's loadable types, and, in DEBUG builds, a Markdown table
 * of all config entries written beside the config file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx.Configuration;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;
using UnityEngine.InputSystem;
using Key = UnityEngine.InputSystem.Key;

namespace Alnolin
{
	internal static class KUtility
	{
		internal static T InstantiateComponent<T>(string name, bool ddol = true) where T : Component
		{
			GameObject obj = new GameObject(name);
			// With ddol set, the object persists across scene loads and is hidden and not saved;
			// otherwise it is destroyed with the current scene.
			if (ddol)
			{
				UnityEngine.Object.DontDestroyOnLoad(obj);
				obj.hideFlags = HideFlags.HideAndDontSave;
			}

			return obj.AddComponent<T>();
		}

		internal static bool GetKey(Key key)
		{
			// isPressed reports the held state, while the two methods below report only the frame
			// in which the key changes.
			return Keyboard.current[key].isPressed;
		}

		internal static bool GetKeyDown(Key key)
		{
			return Keyboard.current[key].wasPressedThisFrame;
		}

		internal static bool GetKeyUp(Key key)
		{
			return Keyboard.current[key].wasReleasedThisFrame;
		}

		internal static IEnumerable<Type> GetAssemblyTypes()
		{
			try
			{
				return Assembly.GetExecutingAssembly().GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// When some types fail to load, the exception still carries the ones that did
				// load; nulls mark the failures and are dropped.
				return e.Types.Where(t => t != null);
			}
		}

		/// <summary>
		/// Calls to this method are removed unless the DEBUG symbol is defined at the call site.
		/// </summary>
		[Conditional("DEBUG")]
		internal static void GenerateConfigTable(ConfigFile Config)
		{
			StringBuilder stringBuilder = new StringBuilder();

			stringBuilder.AppendLine("<details><summary>Available Config Variables</summary>");
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("| Settings | Value Type | Default Value | Description | Acceptable Values |");
			stringBuilder.AppendLine("|-|-|-|-|-|");

			foreach (IGrouping<string, KeyValuePair<ConfigDefinition, ConfigEntryBase>> group in
			         Config.GroupBy(v => v.Key.Section))
			{
				stringBuilder.AppendLine("| **" + group.Key + "** | - | - | - | - |");
				foreach (KeyValuePair<ConfigDefinition, ConfigEntryBase> kpair in group)
				{
					ConfigDefinition definition = kpair.Key;
					ConfigEntryBase entry = kpair.Value;

					stringBuilder.Append("| `");
					stringBuilder.Append(definition.Key);
					stringBuilder.Append("` | `");
					stringBuilder.Append(entry.SettingType.IsEnum ? "Enum" : entry.SettingType.Name);
					stringBuilder.Append("` | ");
					string defaultValue = entry.DefaultValue.ToString();
					if (string.IsNullOrEmpty(defaultValue))
					{
						stringBuilder.Append('-');
					}
					else
					{
						stringBuilder.Append('`');
						stringBuilder.Append(defaultValue);
						stringBuilder.Append('`');
					}

					stringBuilder.Append(" | ");
					// Line breaks (CRLF, CR or LF) become <br> so a multi-line description stays
					// in one table row.
					stringBuilder.Append(Regex.Replace(entry.Description.Description,
						"\\r\\n?|\\n",
						"<br>"));
					stringBuilder.Append(" |");

					// The last column lists enum names or string acceptable values; a non-string
					// acceptable-value set leaves it empty, and none at all gives a dash.
					if (entry.SettingType.IsEnum)
					{
						string[] enumNames = Enum.GetNames(entry.SettingType);
						foreach (string enumName in enumNames)
						{
							stringBuilder.Append(" `" + enumName + "`");
						}
					}
					else if (entry.Description.AcceptableValues != null)
					{
						if (entry.Description.AcceptableValues is AcceptableValueList<string> stringValues)
						{
							foreach (string value in stringValues.AcceptableValues)
							{
								stringBuilder.Append(" `" + value + "`");
							}
						}
					}
					else
					{
						stringBuilder.Append(" -");
					}

					stringBuilder.AppendLine(" |");
				}
			}

			stringBuilder.AppendLine();
			stringBuilder.AppendLine("</details>");

			// Writes next to the config file, so plugin.cfg becomes plugin.cfg.md.
			File.WriteAllText(Config.ConfigFilePath.TrimEnd('\\', '/') + ".md", stringBuilder.ToString());
		}
	}
}
