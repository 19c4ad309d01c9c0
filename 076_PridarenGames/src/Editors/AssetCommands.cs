/*
 * Registers context-menu commands in an asset lister that add an existing asset, a new asset
 * folder, or a new document of any registered document editor type into the selected asset folder.
 * Init stores the file dialog service, collects every command tag in m_commands and registers each
 * tag with the command service. GetPopupCommandTags offers that list only when the clicked target
 * is an AssetLister. DoCommand is called with doing false to ask whether a command is enabled and
 * with doing true to run it. Both calls depend on GetTargetAssetFolder, which turns the last
 * selected DOM object into an IAssetFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Editors.Services;
using Pridaren.Utilities;
using Pridaren.Dom.Editors;
using System.Windows.Forms;
using Pridaren.Games.Editors;
using System.Xml.XPath;

namespace Pridaren.Games.Editors
{
	/// <summary>
	/// AssetCommands
    /// add asset commands.
	/// </summary>
    public class AssetCommands : EditorCommandPlugin
    {
        #region Enumerations
        /// <summary>
        /// Tags for the two fixed commands. The same values are stored in m_commands and switched
        /// on in DoCommand.
        /// </summary>
        protected enum Command
        {
            AddAsset,
            AddAssetFolder
        }
        #endregion

        #region Member Data
        private IFileDialogService m_fileDialogService;
        private ContentTypeService m_contentTypeService;
        /// <summary>
        /// Holds the popup command tags: the two Command values, then one entry for each document
        /// editor found during Init. The list is returned as is for AssetLister targets.
        /// </summary>
        private List<object> m_commands = new List<object>();
        #endregion

        #region Methods
        protected override bool Init(Pridaren.Editors.Plugins.PluginDictionary plugins)
        {
            // If base initialization fails, no services are stored and no commands are registered.
            if (!base.Init(plugins)) return false;
            m_fileDialogService = plugins.GetPlugin<IFileDialogService>();
            m_contentTypeService = plugins.GetPlugin<ContentTypeService>();
            m_commands.Add(Command.AddAsset);
            m_commands.Add(Command.AddAssetFolder);
            // register commands
            CommandService.RegisterCommand(
              Command.AddAsset,
              StandardMenu.Add,
              StandardCommandGroup.FileAdd,
              Localization.AddExistingAsset, Localization.ExistingAsset,
              Keys.None, "Pridaren.Games.Editors.Resources.asset.png",
              CommandVisibility.ContextMenu,
              this);
            // The folder command goes into the same Add menu and FileAdd group as the
            // existing-asset command, with its own icon resource name.
            CommandService.RegisterCommand(
              Command.AddAssetFolder,
              StandardMenu.Add,
              StandardCommandGroup.FileAdd,
              Localization.Folder, Localization.AssetFolder,
              Keys.None, "Pridaren.Games.Editors.Resources.assetFolder.png",
              CommandVisibility.ContextMenu,
              this);
            // Each document editor plugin is itself the command tag, so DoCommand must type-check
            // for IDomDocumentEditor before it casts the tag to Command. The menu text is built by
            // concatenation, for example the Add text, the New text, the editor's
            // EditorInfo.FileType and then "...".
            foreach (IDomDocumentEditor docEditor in Plugins.GetPlugins<IDomDocumentEditor>())
            {
              CommandService.RegisterCommand(
                  docEditor,
                  StandardMenu.File,
                  StandardCommandGroup.FileNew,
                  Localization.Add + Localization.New + docEditor.EditorInfo.FileType + "...", Localization.AnAsset,
                  this);
              m_commands.Add(docEditor);
            }
            return true;
        }

        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
          // Targets that are not asset listers get EmptyCommandList, so none of these commands
          // appear on their popup menus.
          AssetLister assetLister = target as AssetLister;
          if (assetLister != null)
          {
            return m_commands;
          }
          return EmptyCommandList;
        }

        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
          // Stays false for editors that are not AssetLister instances. The result is the same
          // whether doing is true or false, so one method serves both the enable query and the
          // execution.
          bool canDo = false;
          AssetLister assetLister = editor as AssetLister;
          if (assetLister != null)
          {
            if (commandTag is IDomDocumentEditor)
            {
              canDo = CanAdd(assetLister);
              if (canDo)
              {
                if (doing)
                {
                  CreateNewAsset(assetLister, commandTag as IDomDocumentEditor);
                }
              }
            }
            else switch ((Command)commandTag)
            {
              case Command.AddAsset:
                canDo = CanAdd(assetLister);
                if (!canDo) break;
                if (!doing) break;
                AddAsset(assetLister);
                break;
              case Command.AddAssetFolder:
                canDo = CanAdd(assetLister);
                if (canDo)
                {
                  if (doing)
                  {
                    AddAssetFolder(assetLister);
                  }
                }
                break;
            }
          }
          return canDo;
        }


        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            // Every tag, including the per-editor tags, reports the same name.
            return Localization.AddAsset;
        }
        #region Utility
        /// <summary>
        /// Resolves the last element of the most recently selected path to an IAssetFolder. Returns
        /// null when nothing is selected or when the selected object does not provide that
        /// interface, which disables every command here.
        /// </summary>
        private IAssetFolder GetTargetAssetFolder(AssetLister assetLister)
        {
            DomEditorContext context = assetLister.Context;
            Path<DomObject> lastPath = context.Selection.LastSelected;
            if (lastPath != null)
            {
                DomObject lastSelected = lastPath.Last;
                if (lastSelected != null)
                {
                    IAssetFolder interfaceCached = lastSelected.CreateInterface<IAssetFolder>();
                    if (interfaceCached != null)
                    {
                        return interfaceCached;
                    }
                }
            }
            return null;
        }

        private bool CanAdd(AssetLister assetLister)
        {
          return GetTargetAssetFolder(assetLister) != null;
        }

        /// <summary>
        /// Adds an existing asset.
        /// </summary>
        /// <param name="assetLister">The asset lister whose selected folder receives the asset.</param>
        private void AddAsset(AssetLister assetLister)
        {
          // Passed by reference so the open-file dialog can fill in the chosen path.
          string fileName = null;
          StringBuilder filters = new StringBuilder();
          filters.Append(Localization.Files);
          string filt = filters.ToString();
          DialogResult result = m_fileDialogService.OpenFileName(ref fileName, filt);
          // A cancelled dialog leaves the folder untouched.
          if (result == System.Windows.Forms.DialogResult.OK)
          {
            // Non-null here, because DoCommand runs this only after CanAdd has succeeded for the
            // same lister.
            IAssetFolder targetFolder = GetTargetAssetFolder(assetLister);
            IAsset newAsset = targetFolder.CreateChild<IAsset>("asset");
            DomUri URI = XmlResourceResolver.MakeUriFromPath(fileName);
            newAsset.SourceUri = URI;
            // The asset name drops the extension, so "C:\art\rock.png" becomes "rock".
            newAsset.Name = Path.GetFileNameWithoutExtension(fileName);
            targetFolder.Assets.Add(newAsset);
          }
        }

        private void AddAssetFolder(AssetLister assetLister)
        {
          IAssetFolder targetFolder = GetTargetAssetFolder(assetLister);
          // The new folder always gets the localized Assets name. Existing sibling names are not
          // checked, so repeated use adds several folders with the same name.
          IAssetFolder newChild = targetFolder.CreateFolder();
          newChild.Name = Localization.Assets;
          targetFolder.Folders.Add(newChild);
        }

        /// <summary>
        /// Asks for a save path using the editor's filter and has the editor create a collection
        /// there. It then adds that collection to the repository of the target folder's collection
        /// and opens it as a document. Only after writing the document's master collection does it
        /// add an asset pointing at that collection's root object.
        /// </summary>
        private void CreateNewAsset(AssetLister assetLister, IDomDocumentEditor editor)
        {
          string fileName = "";
          string filters = DomDocumentEditor.GetFilterString(editor);
          if (m_fileDialogService.SaveFileName(ref fileName, filters) == DialogResult.OK)
          {
            Uri URI = XmlResourceResolver.MakeUriFromPath(fileName).InternalUri;
            DomCollection collection = editor.CreateCollection(URI, true);
            if (collection != null)
            {
              IAssetFolder targetFolder = GetTargetAssetFolder(assetLister);
              targetFolder.InternalObject.Collection.Repository.Add(collection);
              IDomDocument document = editor.OpenDocument(collection, false);
              if (document != null)
              {
                document.MasterCollection.Write(null);
                IAsset newAsset = targetFolder.CreateAsset();
                // Unlike AddAsset, the name keeps the extension, for example "level1.gap" (with an
                // illustrative extension).
                newAsset.Name = Path.GetFileName(document.MasterCollection.Uri.LocalPath);
                newAsset.Source = document.MasterCollection.RootDomObject;
                targetFolder.Assets.Add(newAsset);
              }
            }
          }
        }
        #endregion
        #endregion
    }
}
