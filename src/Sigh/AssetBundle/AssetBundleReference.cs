namespace Sigh.AssetBundle
{
	/// <summary>
	/// A "bundle/asset" reference: the bundle's path and the asset's name after the last "/".
	/// </summary>
	public class AssetBundleReference
	{
		public string path { get; }
		public string assetName { get; }

		public AssetBundleReference(string reference)
		{
			var index = reference.LastIndexOf('/');
			path = index < 0 ? string.Empty : reference.Substring(0, index);
			assetName = reference.Substring(index + 1);
		}
	}
}
