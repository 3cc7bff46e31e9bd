/*
 * Finds an embedded manifest resource whose name ends with the given suffix and returns it as a
 * stream or as its whole text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace Alnolin
{
	internal static class ResourceUtils
	{
		internal static Stream Get(string name)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			string[] streamNames = assembly.GetManifestResourceNames();

			if (streamNames.Length == 0)
			{
				throw new FileNotFoundException("Assembly does not contain any resource stream names.");
			}

			// This is a suffix match and the first hit wins: Get(".bundle") picks any resource
			// ending in .bundle, so two matching names make the choice depend on listing order.
			string streamName = streamNames.FirstOrDefault(n => n.EndsWith(name));

			if (string.IsNullOrEmpty(streamName))
			{
				throw new FileNotFoundException("Assembly does not contain a resource stream ending with '" + name +
				                                "'");
			}

			return assembly.GetManifestResourceStream(streamName);
		}

		internal static string GetString(string name)
		{
			using Stream stream = Get(name);
			using StreamReader reader = new StreamReader(stream);
			return reader.ReadToEnd();
		}
	}
}
