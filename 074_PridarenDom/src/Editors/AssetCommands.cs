using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Editors.Models;

using Pridaren.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Util;


namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Add and manage assets of various types</summary>
    public class AssetCommands : EditorCommandPlugin
    {
        /// <summary>
        /// Supported asset command</summary>
        protected enum Command
        {
            /// <summary>
            /// Editor instances are added as command tags in Init alongside this value, so tags are
            /// either this enum or an IDomDocumentEditor.
            /// </summary>
            AddAsset    // add existing asset
        }

        /// <summary>
        /// Initializes loaded plugin</summary>
        /// <param name="plugins">Dictionary of interfaces to plugins</param>
        /// <returns>True iff successful</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            if (!base.Init(plugins))
                return false;

            m_fileDialogService = plugins.GetPlugin<Pridaren.Editors.Services.IFileDialogService>();

            m_contentTypeService = plugins.GetPlugin<ContentTypeService>();

            // One shared list serves every AssetLister popup; it holds this command plus one tag
            // per document editor found at init.
            m_commands.Add(Command.AddAsset);

            CommandServices.RegisterCommand(CommandService, Command.AddAsset, StandardMenu.Context, StandardCommandGroup.ContextOther, 
                Localization.Add + "/" + Localization.ExistingAsset, Localization.Add + " " + Localization.ExistingAsset, Keys.None,
                Resources.Asset, CommandVisibility.Menu | CommandVisibility.Toolbar, this);

            // Each document editor found at init time gets its own "new asset" command, with the
            // editor itself as the command tag.
            foreach (IDomDocumentEditor editor in Plugins.GetPlugins<IDomDocumentEditor>())
            {
                CommandServices.RegisterCommand(CommandService, editor, StandardMenu.File, StandardCommandGroup.FileNew, 
                    Localization.Add + "/" + Localization.New + editor.EditorInfo.FileType + "...", Localization.AddAnAsset, this);
                m_commands.Add(editor);
            }

            return true;
        }

        #region IPopupCommandProvider interface

        /// <summary>
        /// Returns tags for any commands provided for the given target and clicked-on item, or an empty command list if none</summary>
        /// <param name="target">Right-click menu target, e.g., the source control</param>
        /// <param name="clicked">First right-clicked item, or null if none</param>
        /// <returns>Command tags or an empty command list</returns>
        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            var source = target as AssetLister;
            if (source != null)
                return m_commands;
            return EmptyCommandList;
        }
        #endregion

        /// <summary>
        /// Performs command</summary>
        /// <param name="commandTag">Command to perform</param>
        /// <param name="editor">DomEditor</param>
        /// <param name="doing">True iff actually doing the command (as opposed to querying)</param>
        /// <returns>True iff able to do command</returns>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            bool result = false;
            AssetLister assetLister = editor as AssetLister;

            if (assetLister != null)
            {
                // The editor check must come first, because the cast to Command below throws for
                // any tag that is not the enum.
                if (commandTag is IDomDocumentEditor)
                {
                    // Both commands are enabled only when the last selected object exposes
                    // IAssetFolder.
                    result = CanAdd(assetLister);
                    if (result)
                    {
                        if (doing)
                            CreateNewAsset(assetLister, commandTag as IDomDocumentEditor);
                    }
                }
                else
                {
                    var command = (Command)commandTag;
                    switch (command)
                    {
                        case Command.AddAsset:
                            result = CanAdd(assetLister);
                            if (result)
                            {
                                if (doing)
                                    AddAsset(assetLister);
                            }
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets command name for given tag, which may vary based on editor selection context</summary>
        /// <param name="commandTag">Command tag</param>
        /// <param name="editor">DomEditor or null</param>
        /// <returns>Command name for menu</returns>
        protected override string GetCommandName(object commandTag, DomEditor editor)
        {            
            return Localization.Add + " " + Localization.Assets;
        }

        /// <summary>
        /// Gets the target IAssetFolder based on the current selection in the editor</summary>        
        /// <param name="assetLister">AssetLister</param>
        /// <returns>IAssetFolder or null if not a valid target</returns>
        private IAssetFolder GetTargetAssetFolder(AssetLister assetLister)
        {
            DomEditorContext context = assetLister.Context;

            // Only the last selected path counts; with several items selected, the earlier ones
            // are ignored.
            Sce.Atf.Path<DomObject> path = context.Selection.LastSelected;
            if (path != null)
            {
                // If the last selected object is an IAssetFolder or its subclass (IAssets),
                //  then that is the target folder.
                DomObject lastSelected = path.Last;
                if (lastSelected != null)
                {
                    IAssetFolder folder = lastSelected.CreateInterface<IAssetFolder>();
                    if (folder != null)
                        return folder;
                }

            }
            return null;
        }

        /// <summary>
        /// Returns true iff its valid to add an asset to the content container</summary>
        /// <param name="assetLister">AssetLister</param>
        /// <returns>True iff valid to add an asset to the container</returns>
        private bool CanAdd(AssetLister assetLister)
        {
            return GetTargetAssetFolder(assetLister) != null;
        }

        /// <summary>
        /// Adds an existing asset to the asset folder</summary>
        /// <param name="assetLister">AssetLister</param>
        private void AddAsset(AssetLister assetLister)
        {
            string fileName = null;
            DialogResult result = m_fileDialogService.OpenFileName(ref fileName, Localization.AllFiles + " (*.*)|*.*");
            if (result == DialogResult.OK)
            {
                // The folder is looked up again after the modal dialog instead of being kept from
                // the enable check, so it reflects the selection at this point.
                IAssetFolder assetFolder = GetTargetAssetFolder(assetLister);

                // add a new asset to the asset folder
                IAsset newAsset = assetFolder.CreateAsset();
                // The asset refers to the file by URI; the file is not copied, and its file name
                // becomes the asset name.
                newAsset.SourceUri = new DomUri(fileName);
                newAsset.Name = Path.GetFileName(fileName);

                assetFolder.Assets.Add(newAsset);
            }
        }

        /// <summary>
        /// Creates a new asset of a target type that goes into the folder</summary>
        /// <param name="assetLister">AssetLister</param>
        /// <param name="editor">IDomDocumentEditor to create the new asset document</param>
        private void CreateNewAsset(AssetLister assetLister, IDomDocumentEditor editor)
        {
            string fileName = string.Empty;
            string filter = DomDocumentEditor.GetFilterString(editor);
            if (m_fileDialogService.SaveFileName(ref fileName, filter) == DialogResult.OK)
            {
                var uri = new Uri(fileName);
                // Collection creation may return null, in which case nothing is added or written.
                var document = editor.CreateCollection(uri, true);
                if (document != null)
                {
                    IAssetFolder assetFolder = GetTargetAssetFolder(assetLister);

                    // need to add the new document to the same repo as the folder.
                    assetFolder.InternalObject.Collection.Repository.Add(document);

                    var openedDocument = editor.OpenDocument(document, false);
                    if (openedDocument != null)
                    {
                        // The new document is written to disk at once, so the asset's source
                        // exists as a file.
                        openedDocument.MasterCollection.Write(null);

                        // add a new asset to the asset folder
                        IAsset newAsset = assetFolder.CreateAsset();
                        newAsset.Name = Path.GetFileName(openedDocument.MasterCollection.Uri.LocalPath);
                        // Unlike an added existing asset, this one links to the root object rather
                        // than holding a file URI.
                        newAsset.Source = openedDocument.MasterCollection.RootDomObject;

                        assetFolder.Assets.Add(newAsset);
                    }
                }
            }

        }

        private Pridaren.Editors.Services.IFileDialogService m_fileDialogService;
        private ContentTypeService m_contentTypeService;

        List<object> m_commands = new List<object>();

    }
}
