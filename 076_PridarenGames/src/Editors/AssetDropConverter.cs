/*
 * Turns a Windows file drop onto a DOM editor into new asset DOM objects. Each dropped file
 * becomes an asset, and each dropped directory becomes a folder object holding its files and
 * subfolders, built recursively. Names starting with "~" are skipped for files at every level,
 * though not for directories.
 */
using System;
using System.Collections.Generic;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Pridaren.Games.Editors.Internal;
using System.IO;
using System.Windows.Forms;
using Pridaren.Editors.Plugins;

namespace Pridaren.Games.Editors
{
	public class AssetDropConverter : PluginBase, IDropConverterPlugin
	{
		#region IDropConverterPlugin Members

		public System.Collections.Generic.ICollection<Pridaren.Dom.DomObject> Convert(System.Windows.Forms.IDataObject dataObject, Pridaren.Dom.Editors.DomEditor editor)
		{
			// Asking for the FileDrop format yields an array of full paths; the `as` cast gives
			// null when the drop carries no file list.
			string[] rawData = dataObject.GetData(DataFormats.FileDrop) as string[];
			if (rawData == null)
			{
				// Null means the drop had no file paths. An empty list means paths were present
				// but none was an existing file or directory, or every file was skipped.
				return null;
			}

			List<DomObject> objects = new List<DomObject>(rawData.Length);
			foreach (string raw in rawData)
			{
				// A path that is neither an existing file nor an existing directory adds nothing,
				// so the result can be shorter than rawData.
				if (File.Exists(raw))
				{
					if (!Path.GetFileName(raw).StartsWith("~"))
					{
						objects.Add(CreateAsset(raw).InternalObject);
					}
				}
				else if (Directory.Exists(raw))
				{
					objects.Add(CreateAssetFolder(raw).InternalObject);
				}
			}

			return objects;
		}

		/// <summary>
		/// Files are added before subfolders, and recursion goes as deep as the directory tree
		/// does; the folder name is the last path segment.
		/// </summary>
		private IAssetFolder CreateAssetFolder(string path)
		{
			DomObject folderObject = new DomObject(AssetFolder.Type);
			IAssetFolder folder = folderObject.CreateInterface<AssetFolder>();
			folder.Name = Path.GetFileName(path);
			foreach (string assetPath in Directory.GetFiles(path))
			{
				if (!Path.GetFileName(assetPath).StartsWith("~"))
				{
					folder.Assets.Add(CreateAsset(assetPath));
				}
			}

			foreach (string folderPath in Directory.GetDirectories(path))
			{
				folder.Folders.Add(CreateAssetFolder(folderPath));
			}

			return folder;
		}

		private IAsset CreateAsset(string path)
		{
			DomObject assetObject = new DomObject(Asset.Type);
			IAsset asset = assetObject.CreateInterface<Asset>();
			asset.SourceUri = Pridaren.Dom.XmlResourceResolver.MakeUriFromPath(path);
			// The name drops the extension ("bark.png" gives "bark"), while SourceUri keeps the
			// whole path.
			asset.Name = Path.GetFileNameWithoutExtension(path);
			return asset;
		}

		#endregion
	}
}
