using System.Collections.Generic;
using System.Xml;

namespace AssetPackager
{
	/// <summary>The files that a scene's script package (package.xml) names.</summary>
	public static class ScriptedScenePackager
	{
		/// <summary>
		/// Every "file" attribute in the package (its RESOURCES entries), each once, in document
		/// order; the paths are relative to the package's folder.
		/// </summary>
		public static List<string> GetAssetList(string packageFile)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(packageFile);
			List<string> files = new List<string>();
			foreach (XmlAttribute file in doc.SelectNodes("//@file"))
			{
				if (!files.Contains(file.Value))
					files.Add(file.Value);
			}
			return files;
		}
	}
}
