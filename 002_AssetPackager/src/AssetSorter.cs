using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

namespace AssetPackager
{
    /// <summary>
    /// AssetSorter class.  
    /// Used to split out asset strings e.g. textures/apples/abc.dds into seperate asset collections e.g. 
    /// textures - Contains apples/abc.dds i.e. for development/debugging purposes
    /// apples - Contains abc.dds etc.
    /// </summary>
    public class AssetSorter
    {
        /// <summary>
        /// The key is a category name from GetAssetType, and the value is a List&lt;string&gt; of
        /// in-game paths.
        /// </summary>
        private Hashtable m_assetHash;		// Hashtable of Lists (used to categorize assets)

        /// <summary>
        /// Constructs an AssetSorter
        /// </summary>
        public AssetSorter()
        {
            m_assetHash = new Hashtable();
        }

        /// <summary>
        /// Go through the entire asset tree sorting the assets into separate hash buckets
        /// </summary>
        /// <param name="assetList"></param>
        public void Sort(List<Asset> assetList)
        {
            foreach(Asset asset in assetList)
            {
                SortAssetRecursive(asset);
            }
        }

        /// <summary>
        /// Adds the parent first, then its children depth first. Duplicates are dropped within each
        /// category.
        /// </summary>
        private void SortAssetRecursive(Asset asset)
        {
            AddAsset(asset.InGamePath);
            foreach (Asset a in asset.Children)
            {
                SortAssetRecursive(a);
            }
        }

        /// <summary>
        /// All of the resource types that are found given all of the files that have been sorted e.g. models, textures etc.
        /// </summary>
        public ICollection RegisteredTypes
        {
            get { return m_assetHash.Keys; }
        }

        /// <summary>
        /// Returns a category of assets e.g. for "models" would return lighthouse.bxl
        /// </summary>
        /// <param name="assetType"></param>
        /// <returns></returns>
        public List<string> GetAssets(string assetType)
        {
            // Returns null, not an empty list, for a category that was never registered.
            return (List<string>)m_assetHash[assetType];
        }

        /// <summary>
        /// Returns all sorted assets
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllAssets()
        {
            List<string> allAssets = new List<string>();
            // Hashtable order is not defined, so the combined list has no fixed category order.
            foreach (List<string> assetList in m_assetHash.Values)
            {
                allAssets.AddRange(assetList);
            }
            return allAssets;
        }

        /// <summary>
        /// Adds an asset to the correct category.
        /// </summary>
        /// <param name="assetName"></param>
        public void AddAsset(string assetName)
        {
            string assetType = GetAssetType(assetName);
            if (m_assetHash[assetType] == null)
            {
                m_assetHash[assetType] = new List<string>();
            }
            List<string> assets = (List<string>)m_assetHash[assetType];
            if (!assets.Contains(assetName))
                assets.Add(assetName);
        }

        /// <summary>
        /// Returns the category determined from a filepath
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public static string GetAssetType(string assetName)
        {
            string assetType = "Unknown";
            string ext = Path.GetExtension(assetName).ToLower();
            if (ext == ".mdl")
                assetType = "models";
            else
                if (ext == ".dds" || ext == ".gtf")
                {
                    if (assetName.Contains("_lightmaps"))
                        assetType = "lightmaps";
                    else
                        assetType = "textures";
                }
                else
                    assetType = "misc";
            return assetType;
        }

    }
}
