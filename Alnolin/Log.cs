/*
 * Routes log calls through a BepInEx log source when Source is set and falls back to Unity's
 * console otherwise, with one wrapper per level.
 */
using System.Diagnostics;
using BepInEx.Logging;
using UnityEngine;

namespace Alnolin
{
	internal static class Log
	{
		internal static ManualLogSource Source { get; set; }

		internal static void Print(LogLevel level, object message)
		{
			// Without a source, None is dropped, Fatal and Error go to LogError, Warning goes to
			// LogWarning, and every other level goes to Debug.Log.
			if (Source is null)
			{
				switch (level)
				{
					case LogLevel.None:
						break;
					default:
					case LogLevel.Info:
					case LogLevel.Message:
					case LogLevel.Debug:
					case LogLevel.All:
						UnityEngine.Debug.Log(message);
						break;
					case LogLevel.Fatal:
					case LogLevel.Error:
						UnityEngine.Debug.LogError(message);
						break;
					case LogLevel.Warning:
						UnityEngine.Debug.LogWarning(message);
						break;
				}

				return;
			}

			Source.Log(level, message);
		}

		public static void Fatal(object data)
		{
			Print(LogLevel.Fatal, data);
		}

		public static void Error(object data)
		{
			Print(LogLevel.Error, data);
		}

		public static void Warning(object data)
		{
			Print(LogLevel.Warning, data);
		}

		public static void Message(object data)
		{
			Print(LogLevel.Message, data);
		}

		public static void Info(object data)
		{
			Print(LogLevel.Info, data);
		}

		/// <summary>
		/// Calls to Debug are removed from builds without the DEBUG symbol.
		/// </summary>
		[Conditional("DEBUG")]
		public static void Debug(object data)
		{
			Print(LogLevel.Debug, data);
		}
	}
}
