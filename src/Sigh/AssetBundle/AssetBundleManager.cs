/*
 * Loads a named asset from a bundle file under streamingAssetsPath and keeps each bundle it loads
 * in a static map by path, so later queries for the same path reuse it. A missing bundle or asset
 * is logged and the result is null.
 */
using System.Collections.Generic;
using System.IO;
using UniRx.Async;
using UnityEngine;

namespace Sigh.AssetBundle
{
	/// <summary>
	/// Loads assets from the asset bundles under streamingAssetsPath; each bundle is loaded once
	/// and kept.
	/// </summary>
	public static class AssetBundleManager
	{
		private static readonly Dictionary<string, UnityEngine.AssetBundle> _bundleMap = new Dictionary<string, UnityEngine.AssetBundle>();

		public static async UniTask<T> QueryAssetAsync<T>(string path, string assetName) where T : Object
		{
			// A cached bundle that compares equal to null, such as one unloaded or destroyed
			// since, is loaded from the file again.
			if (!_bundleMap.TryGetValue(path, out var bundle) || bundle == null)
			{
				bundle = UnityEngine.AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, path));
				if (bundle == null)
				{
					Debug.LogError($"assetBundle<{path}> is not found");
					return null;
				}
				_bundleMap[path] = bundle;
			}

			var asset = bundle.LoadAsset<T>(assetName);
			if (asset == null)
			{
				Debug.LogError($"asset<{assetName}> is not found in assetBundle<{path}>");
			}
			return asset;
		}
	}
}
