using System;
using System.Collections.Generic;
using System.IO;

namespace AssetPackager
{
	/// <summary>
	/// Makes the Asset kind that fits a file's extension, ready for its packager, and lets it find
	/// the files it refers to (its children).
	/// </summary>
	public class AssetFactory
	{
		private static readonly AssetFactory ms_Instance = new AssetFactory();

		private static readonly Dictionary<string, Func<string, Asset>> ms_Kinds = new Dictionary<string, Func<string, Asset>>
		{
			{ ".mdl", p => new HomeModelAsset(p) },
			{ ".atmos", p => new HomeAtmosAsset(p) },
			{ ".ocean", p => new HomeOceanAsset(p) },
			{ ".efx", p => new HomeZALLENIXParticleAsset(p) },
			{ ".hkx", p => new HomeCollisionAsset(p) },
		};

		public static AssetFactory Instance
		{
			get { return ms_Instance; }
		}

		public Asset Create(string path, AssetPackager packager, string resourceRoot, bool isClothingObject)
		{
			return Create(path, null, packager, resourceRoot, isClothingObject);
		}

		/// <param name="repath">Folder in the archive that the asset and its children move to, or null.</param>
		/// <param name="isClothingObject">Passed by the object packager; these files give it no use in making assets.</param>
		public Asset Create(string path, string repath, AssetPackager packager, string resourceRoot, bool isClothingObject)
		{
			Func<string, Asset> make;
			Asset asset = ms_Kinds.TryGetValue(Path.GetExtension(path).ToLower(), out make) ? make(path) : new Asset(path);
			asset.Repath = repath;
			asset.ResourceRoot = resourceRoot;
			asset.Packager = packager;
			asset.Create();
			return asset;
		}
	}
}
