/*
 * Opens an asset bundle embedded as a manifest resource and loads typed assets from it, either by
 * exact path or by a file name matched against its cached name list.
 */
using System.IO;
using System.Linq;
using UnityEngine;

namespace Alnolin
{
	internal class Assets
	{
		private readonly AssetBundle mainAssetBundle;
		private readonly string[] allAssetNames;

		internal Assets(string name = ".bundle")
		{
			mainAssetBundle = AssetBundle.LoadFromStream(ResourceUtils.Get(name));
			allAssetNames = mainAssetBundle.GetAllAssetNames();
		}

		public T Load<T>(string name) where T : UnityEngine.Object
		{
			if (name == null)
			{
				return null;
			}

			return mainAssetBundle.LoadAsset<T>(name);
		}

		public T LoadByName<T>(string name, bool nameOnly = false) where T : UnityEngine.Object
		{
			// The match ignores case and the first match wins; no match passes null to Load, which
			// returns null.
			string assetByName = allAssetNames.FirstOrDefault(x =>
				(nameOnly ? Path.GetFileNameWithoutExtension(x) : Path.GetFileName(x)).Equals(name,
					System.StringComparison.OrdinalIgnoreCase));

			return Load<T>(assetByName);
		}
	}
}
