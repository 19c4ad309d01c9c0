using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Editors.Plugins;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Adds support for drag and drop of files and folders onto a DomEditor (one with IAssetFolder interface)</summary>    
    public class AssetDropConverter : PluginBase, IDropConverterPlugin
    {
        #region IDropConverterPlugin Members

        /// <summary>
        /// Converts a drag/drop object that contains file or folder content into DomObjects appropriate for target editor's collection</summary>
        /// <param name="dataObject">Drag/drop object containing file or folder paths</param>
        /// <param name="editor">Target DomEditor</param>
        /// <returns>Collection of DomObjects</returns>
        public ICollection<DomObject> Convert(IDataObject dataObject, DomEditor editor)
        {
            // Null tells the caller the drop cannot be converted; an empty list means paths were
            // dropped but none were accepted.
            if (editor.Context == null)
                return null;

            IProject project = editor.Context.MasterCollection.RootDomObject.CreateInterface<IProject>();
            if (project == null)
                return null;

            // Dropped items are always created from the project's top-level asset folder, whatever
            // is selected.
            IAssetFolder assetFolder = project.GetFolder<IAssetFolder>();
            if (assetFolder == null)
                return null;

            // FileDrop is an array of strings, containing the paths for the target files or folders
            string[] paths = dataObject.GetData(DataFormats.FileDrop) as string[];
            if (paths == null)
                return null;

            List<DomObject> domObjects = new List<DomObject>(paths.Length);

            foreach (string path in paths)
            {
                // Paths that are neither an existing file nor an existing directory are skipped
                // silently.
                if (File.Exists(path))
                {
                    if (!Path.GetFileName(path).StartsWith("~")) // ignore backup files
                        domObjects.Add(CreateAsset(assetFolder, path).InternalObject);
                }
                else if (Directory.Exists(path))
                {
                    domObjects.Add(CreateAssetFolder(assetFolder, path).InternalObject);
                }
            }

            return domObjects;
        }
        #endregion

        private IAssetFolder CreateAssetFolder(IAssetFolder rootAssetFolder, string path)
        {
            IAssetFolder assetFolder = rootAssetFolder.CreateFolder();
            assetFolder.Name = Path.GetFileName(path);

            // Nested items are created from the root folder as a factory but added under this new
            // folder, which sets where they live.
            foreach (string file in Directory.GetFiles(path))
            {
                if (!Path.GetFileName(file).StartsWith("~")) // ignore backup files
                    assetFolder.Assets.Add(CreateAsset(rootAssetFolder, file));
            }

            foreach (string folder in Directory.GetDirectories(path))
            {
                // Subfolders whose names start with a dot are skipped, as are files starting with
                // a tilde; the recursion has no depth limit.
                if (!Path.GetFileName(folder).StartsWith("."))
                    assetFolder.Folders.Add(CreateAssetFolder(rootAssetFolder, folder));
            }

            return assetFolder;
        }

        private IAsset CreateAsset(IAssetFolder rootAssetFolder, string path)
        {
            IAsset asset = rootAssetFolder.CreateAsset();
            asset.SourceUri = new DomUri(path);
            asset.Name = Path.GetFileName(path);
            return asset;
        }
    }
}
