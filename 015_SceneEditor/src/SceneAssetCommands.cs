/*
 * Narrows the base class's asset commands to a single add-asset command. The command wraps a file
 * picked from disk in a ScriptedAsset and adds it to the asset folder selected in a scene lister.
 * Init takes the file dialog service and unregisters this plugin's commands on each document
 * editor. DoCommand intercepts the add-asset tag for both the availability query and the action,
 * and GetPopupCommandTags offers only that tag in context menus. GetTargetAssetFolder is shared by
 * the query and the action, so the command is enabled only when a selected asset folder is there
 * to receive the file.
 */
using System;
using System.Collections.Generic;
using Pridaren.Editors.Plugins;
using Pridaren.Dom.Editors;
using System.IO;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Editors.Services;
using System.Windows.Forms;
using SceneEditor.Elements;

namespace SceneEditor
{
    class SceneAssetCommands : AssetCommands
    {
        // define some new commands
        protected enum SceneAssetCommand
        {
            kAddScriptedAsset = 0
        }

        List<object> m_commandList;
        IFileDialogService m_fileDialogService;

        protected override bool Init(PluginDictionary plugins)
        {
            bool init = base.Init(plugins);

            m_fileDialogService = plugins.GetPlugin<IFileDialogService>();
            // remove the duplicated file refactoring commands
            // remove the original add asset command
            foreach (IDomDocumentEditor editor in this.Plugins.GetPlugins<IDomDocumentEditor>())
            {
                // This runs after base.Init, so it clears what is registered on each document
                // editor with this plugin as the client.
                CommandService.UnregisterCommand(editor, this);
            }

            return init;
        }
        
        
        /// <summary>
        /// Only the add-asset command on a lister of the scene is handled here; everything else goes to the base
        /// class.
        /// </summary>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            if ( commandTag is AssetCommands.Command )
            {
                AssetCommands.Command command = (AssetCommands.Command)commandTag;

                if (command == AssetCommands.Command.AddAsset)
                {
                    // any lister of the scene: the Assets tab, or the Project tree on its asset folder
                    DomEditor assetLister = editor;
                    if (assetLister != null)
                    {
                        // With doing false, this is the availability check: the command is enabled
                        // only when the lister's last selected object can act as an asset folder.
                        if (!doing)
                        {
                            return GetTargetAssetFolder(assetLister) != null;
                        }

                        AddAsset(assetLister);
                        return true;
                    }
                }
            }
            return base.DoCommand(commandTag, editor, doing);
        }

        private IAssetFolder GetTargetAssetFolder(DomEditor assetLister)
        {
            DomEditorContext context = assetLister.Context;
            // Uses the last object on the path of the most recent selection. A null at any step,
            // or an object that is not an asset folder, yields null.
            Path<DomObject> selected = context.Selection.LastSelected;
            if (selected != null)
            {
                DomObject selectedObject = selected.Last;
                if (selectedObject != null)
                {
                    IAssetFolder selectedFolder = selectedObject.CreateInterface<IAssetFolder>();
                    if (selectedFolder != null)
                    {
                        return selectedFolder;
                    }
                }
            }
            return null;
        }

        private void AddAsset(DomEditor assetLister)
        {
            String uri = null;
            // The dialog starts with no path, and any result other than OK adds nothing.
            DialogResult res = m_fileDialogService.OpenFileName(ref uri, null);

            if (res == DialogResult.OK)
            {
                IAssetFolder targetFolder = GetTargetAssetFolder(assetLister);
                DomObject dom = new DomObject(ScriptedAsset.Type);
                ScriptedAsset asset = dom.CreateInterface<ScriptedAsset>();

                DomUri domUri = new DomUri(uri);
                asset.SourceUri = domUri;
                // The asset is named after the file without its extension; for example, picking
                // "C:\Audio\rain.wav" gives "rain".
                asset.Name = Path.GetFileNameWithoutExtension(uri);

                targetFolder.Assets.Add(asset);
            }
        }


        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            // Built once and reused for every target and click, and it only ever holds the
            // add-asset tag.
            if (m_commandList == null)
            {
                m_commandList = new List<object>(new object[] { AssetCommands.Command.AddAsset });
            }
            return m_commandList;
        }
    }
}
