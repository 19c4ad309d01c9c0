/*
 * Editor plugin that lists the document's sound sources in a tree control on the left panel: bank
 * assets, MP3 assets and URI sound assets, grouped by the tree adaptor. A leaf can be dragged from
 * the tree onto the property grid to set the droppable sound attribute of the single selected
 * object. Init builds the controls and hooks the grid's drag events, and Bind attaches to the game
 * document. A document read clears and rebuilds the tree, while insert and remove events update it
 * one asset at a time. After each change to the tree adaptor, the control adaptor is bound again
 * so the control shows the new contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using Pridaren.Collections;
using Pridaren.Controls;
using Pridaren.Controls.PropertyEditing;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Editors.Selection;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using System.Windows.Forms;
using SceneEditor.Elements;
using SceneInterfaces;
using SceneEditor.Sound;
using Pridaren.Games.Editors;
using Sce.Atf.Controls;
using IAssetFolder = Pridaren.Dom.Editors.IAssetFolder;

namespace SceneEditor.Sound
{
    public class BankLister : DomEditor, ICommandClient
    {
        //---------- ICommandClient implementation ----------
        private enum Command : int
        {
            kAddShoutCastUri
        };

        /// <summary>
        /// The same selection instance is passed to every call that binds the control adaptor
        /// again.
        /// </summary>
        Multiselection<Path<TreeNode>> m_selection;

        /// <summary>
        /// The tree adaptor holds the grouped sound nodes. The control adaptor connects it to the
        /// TreeControl and maps points to nodes.
        /// </summary>
        private BankTreeAdaptor m_treeAdaptor;
        private TreeControl m_treeControl;
        private TreeControlAdaptor<TreeNode> m_treeControlAdaptor;

        /// <summary>
        /// Set in Bind. Load, the drag handlers and the collection handlers all use it, so they
        /// depend on Bind having run.
        /// </summary>
        private GameDocument m_gameDocument;
        private ICommandService m_commandService;


        /// <summary>
        /// Must run before Bind, because Bind uses the adaptors created here.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            m_selection = new Multiselection<Path<TreeNode>>();

            // Reference the services
            IControlHostService controlHostService = plugins.GetPlugin<IControlHostService>();
            IControlService controlService = plugins.GetPlugin<IControlService>();
            m_commandService = plugins.GetPlugin<ICommandService>();

            m_treeControl = new TreeControl();           

            m_treeControl.Name = "Sound Sources";
            m_treeControl.AllowDrop = true;
            controlHostService.RegisterControl(m_treeControl, StandardControlGroup.Left1, this);

            // Register the propertyGrid for drop so it can receive the handled sounds
            DomPropertyEditor pe = plugins.GetPlugin<DomPropertyEditor>();
            // The drop target is the shared property editor's grid, not this tree. The two drag
            // handlers decide whether a drop is accepted.
            pe.PropertyGrid.AllowDrop = true;
            pe.PropertyGrid.PropertyGridDragOver += new DragEventHandler(propertyGrid_DragOver);
            pe.PropertyGrid.PropertyGridDragDrop += new DragEventHandler(propertyGrid_DragDrop);

            m_treeControl.MouseUp += new MouseEventHandler( treeControl_MouseUp );
            m_treeControl.KeyUp += new KeyEventHandler( treeControl_KeyUp );

            // With the root hidden, the top-level group nodes appear as the first level of the
            // tree.
            m_treeControl.ShowRoot = false;

            m_treeControl.ImageList = new System.Windows.Forms.ImageList();
            m_treeControl.ImageList.Images.Add("bank", SceneEditor.Properties.Resources.sound_bank);
            m_treeControl.ImageList.Images.Add("sound", SceneEditor.Properties.Resources.note);
            m_treeControl.ImageList.Images.Add("invalid", SceneEditor.Properties.Resources.invalid_sound);
            m_treeControl.ImageList.Images.Add("mp3", SceneEditor.Properties.Resources.mp3);
            m_treeControl.ImageList.Images.Add("shoutcast", SceneEditor.Properties.Resources.shoutcast);

            m_treeAdaptor = new BankTreeAdaptor();
            m_treeControlAdaptor = new TreeControlAdaptor<TreeNode>(m_treeControl);
            // The first binding shows an empty tree. Bind and Load fill it later.
            m_treeControlAdaptor.Bind(m_treeAdaptor, m_selection);

            RegisterCommands(plugins);

            return base.Init(plugins);
        }

        /// <summary>
        /// Scans the scripted assets. A source ending in .bnk is renamed to .bank, turned into a
        /// local path with new Uri(...).LocalPath, and added as a bank named after the asset with
        /// its leading '#' characters removed. new Uri throws for a relative source, so these
        /// sources must be absolute. Sources ending in .mp3 go to the "MP3" group. Assets that
        /// accept the URI sound interface go under their own SoundType group.
        /// </summary>
        protected void Load()
        {
            IList<DomObject> objects = m_gameDocument.MasterCollection.FindType(ScriptedAsset.Type);
            foreach (DomObject asset in objects)
            {
                string source = asset.GetAttribute("source").ToString();
                if (source.EndsWith(".bnk"))
                {
                    source = System.IO.Path.ChangeExtension(source, ".bank");
                    string tempAssetName = asset.GetAttribute("name").ToString().TrimStart('#');
                    Uri remoteSource = new Uri(source);
                    string localSource = remoteSource.LocalPath;
                    m_treeAdaptor.AddBank(tempAssetName, localSource);
                }

                if (source.EndsWith(".mp3"))
                {
                    m_treeAdaptor.AddAsset("MP3", asset.CreateInterface<ScriptedAsset>());
                }

                // uri assets - shoutcast etc
                if (asset.CanCreateInterface<SoundUriAsset>())
                {
                    SoundUriAsset soundSource = asset.CreateInterface<SoundUriAsset>();
                    m_treeAdaptor.AddAsset(soundSource.SoundType, soundSource);
                }
            }
            // Binding again makes the control show the nodes added above.
            m_treeControlAdaptor.Bind(m_treeAdaptor, m_selection);
        }

        /// <summary>
        /// Called just before Load on a document read, so the tree is rebuilt instead of being
        /// added to.
        /// </summary>
        protected void Unload()
        {
            m_treeAdaptor.Clear();
        }

        /// <summary>
        /// Requires the context to be a GameDocument, since m_gameDocument is used immediately
        /// after the cast.
        /// </summary>
        protected override void Bind()
        {
            m_gameDocument = Context as GameDocument;

            m_gameDocument.MasterCollection.ChildInserted += new EventHandler<ChildEventArgs>( game_ChildInserted );
            m_gameDocument.MasterCollection.ChildRemoved += new EventHandler<ChildEventArgs>(game_ChildRemoved);

            m_gameDocument.DocumentRead+=new EventHandler(m_gameDocument_DocumentRead);

            // The tree adaptor is bound to the document before the control adaptor is bound again,
            // so the control sees the document's contents.
            m_treeAdaptor.Bind(m_gameDocument);
            m_treeControlAdaptor.Bind(m_treeAdaptor, m_selection);

            base.Bind();
        }

        void m_gameDocument_DocumentRead(object sender, EventArgs e)
        {
            Unload();
            Load();
        }

        protected override DomEditorContext SelectContext(IEnumerable<DomEditorContext> openContexts)
        {
           return base.SelectContext(openContexts);
        }

        /// <summary>
        /// Forwards to the tree adaptor. AmbientSound uses this result to fill its sound_type
        /// attribute.
        /// </summary>
        public string GetRootType(string value)
        {
            return m_treeAdaptor.GetRootType(value);
        }

        //-------------- protected members ----------------
        protected void game_ChildInserted(object sender, ChildEventArgs e)
        {
            // If we are not working directly with the asset object
            if (Asset.Type.IsAssignableFrom(e.NewChild.Type))
            {
                // Maps a .bnk source to a local .bank path in the same way as Load. GetBank is
                // checked by that path first, so a second asset with the same path adds nothing.
                string source = e.NewChild.GetAttribute("source").ToString();
                if (source.EndsWith(".bnk") == true)
                {
                    source = System.IO.Path.ChangeExtension(source, ".bank");
                    Uri remoteSource = new Uri(source);
                    string localSource = remoteSource.LocalPath;
                    string tempAssetName = e.NewChild.GetAttribute("name").ToString().TrimStart('#');
                    if (m_treeAdaptor.GetBank(localSource) == null)
                    {
                        m_treeAdaptor.AddBank(tempAssetName, localSource);
                        m_treeControlAdaptor.Bind(m_treeAdaptor, m_selection);
                    }
                }
                else if (source.EndsWith(".mp3") == true)
                {
                    Uri remoteSource = new Uri(source);
                    string localSource = remoteSource.LocalPath;
                    
                    // MP3 assets are added to the "MP3" group with no duplicate check.
                    m_treeAdaptor.AddAsset("MP3", e.NewChild.CreateInterface<Asset>());
                    m_treeControlAdaptor.Bind(m_treeAdaptor, m_selection);
                }
            }
            else if (SoundBank.Type.IsAssignableFrom(e.NewChild.Parent.Type))
            {
                // When the parent of the inserted child is a sound bank, nothing is added. The
                // tree is only redrawn, once for each root node with the matching name.
                foreach (TreeNode node in m_treeAdaptor.Root.Nodes)
                {
                    if (node.Name == "ScreamBank")
                    {
                        m_treeControl.Refresh();                   
                    }
                }
            }
        }

        /// <summary>
        /// Removal counterpart of the insert handler. A bank is looked up and removed by the asset
        /// name with its leading '#' removed, the .bnk and .mp3 checks run on the full URI string,
        /// and URI sound assets are removed from their SoundType group.
        /// </summary>
        protected void game_ChildRemoved(object sender, ChildEventArgs e)
        {
            // If we are not working directly with the asset object
            if (Asset.Type.IsAssignableFrom(e.NewChild.Type))
            {
                Uri remoteSource = new Uri(e.NewChild.GetAttribute("source").ToString());

                if (remoteSource.ToString().EndsWith(".bnk") == true)
                {
                    string tempAssetName = e.NewChild.GetAttribute("name").ToString().TrimStart('#');
                    if (m_treeAdaptor.GetBank(tempAssetName) != null)
                    {
                        m_treeAdaptor.RemoveBank(tempAssetName);
                        m_treeControlAdaptor.Bind(m_treeAdaptor, m_selection);
                    }
                }
                else if (remoteSource.ToString().EndsWith(".mp3") == true)
                {
                    m_treeAdaptor.RemoveAsset("MP3", e.NewChild.CreateInterface<Asset>());
                    m_treeControlAdaptor.Bind(m_treeAdaptor, m_selection);
                }
            }
            else if (SoundUriAsset.Type.IsAssignableFrom(e.NewChild.Type))
            {
                SoundUriAsset sourceAsset = e.NewChild.CreateInterface<SoundUriAsset>();
                m_treeAdaptor.RemoveAsset(sourceAsset.SoundType, sourceAsset);
                m_treeControlAdaptor.Bind(m_treeAdaptor, m_selection);
            }
            // This is not part of the else chain, so the redraw check runs after any of the
            // branches above.
            if (SoundBank.Type.IsAssignableFrom(e.NewChild.Parent.Type))
            {
                foreach (TreeNode node in m_treeAdaptor.Root.Nodes)
                {
                    if (node.Name == "ScreamBank")
                    {
                        m_treeControl.Refresh();
                    }
                }
            }   
        }

        /// <summary>
        /// Applies a drop only when the data is a tree path, exactly one object is selected and the
        /// dropped node has text. The node's text is then written into the grid property under the
        /// cursor if that property's name equals the display name of the droppable attribute for
        /// the selected type, and the document is marked dirty.
        /// </summary>
        void propertyGrid_DragDrop(object sender, DragEventArgs e)
        {
            // dont handle the drop if the data isnt a path.
            Path<TreeNode> path = e.Data.GetData(typeof(Path<TreeNode>)) as Path<TreeNode>;

            if (path == null)
            {
                return;
            }

            // handle nothing selected or multiple selected
            if (m_gameDocument.Selection.Count != 1)
            {
                return;
            }

            // handle group headings being dragged
            if (path.Last.Text == null)
            {
                return;
            }

            // might not work with multi selection
            Point point = new Point(e.X, e.Y);
            PropertyGridView pv = sender as PropertyGridView;
            PropertyDescriptor pd = pv.GetDescriptorAt(pv.PointToClient(point));
            if (pd != null)
            {
                if (pd.Name == GetDroppableAttributeDisplayName(m_gameDocument.Selection[0].Last.Type))
                {
                    pd.SetValue(m_gameDocument.Selection[0].Last, path.Last.Text);
                    m_gameDocument.Dirty = true;
                }
            }
        }


        /// <summary>
        /// The effect starts as None, so every early return rejects the drag. Unlike the drop
        /// handler, this one also rejects nodes that have children and the adaptor's root-level
        /// titles. It accepts only when the selected type has a droppable attribute and the
        /// property under the cursor matches its display name.
        /// </summary>
        void propertyGrid_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            // dont handle the drop if the data isnt a path.
            Path<TreeNode> path = e.Data.GetData(typeof(Path<TreeNode>)) as Path<TreeNode>;

            if (path == null)
            {
                return;
            }

            // handle nothing selected or multiple selected
            if (m_gameDocument.Selection.Count != 1)
            {
                return;
            }

            // handle group headings being dragged
            if (path.Last.FirstNode != null)
            {
                return;
            }

            // handle placeholder titles being dragged
            if (m_treeAdaptor.RootLevelTitles.Contains(path.Last.Text))
            {
                return;
            }
            
            // might not work with multi selection
            PropertyGridView pv = sender as PropertyGridView;
            Point point = new Point(e.X, e.Y);
            PropertyDescriptor pd = pv.GetDescriptorAt(pv.PointToClient(point));
            if (CanDropSound(m_gameDocument.Selection[0].Last.Type))
            {
                if (pd != null)
                {
                    if (pd.Name == GetDroppableAttributeDisplayName(m_gameDocument.Selection[0].Last.Type))
                    {
                        e.Effect = DragDropEffects.All;
                    }
                }
            }
        }

        void treeControl_MouseUp(object sender, MouseEventArgs e)
        {
            // A right click opens a menu with the single add-URI command at the screen position of
            // the click.
            if (e.Button == MouseButtons.Right)
            {
                Point point = new Point(e.X, e.Y);
                TreeNode node = m_treeControlAdaptor.GetItemAt(point);

                List<object> commands = new List<object>();
                commands.Add(Command.kAddShoutCastUri);

                Point screenPoint = m_treeControl.PointToScreen(point);
                m_commandService.RunContextMenu(commands, screenPoint);
            }
        }

        void treeControl_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// True when the type has an attribute with the name given by its acceptdrop annotation.
        /// </summary>
        private bool CanDropSound(DomComplexType type)
        {
            string attr = GetDroppableAttribute(type);
            if ((type.GetAttribute(attr) != null))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the attribute field of the type's acceptdrop annotation. The drag handlers treat
        /// that field as the name of the attribute that takes a dropped sound.
        /// </summary>
        private string GetDroppableAttribute(Pridaren.Dom.DomComplexType type)
        {
            return type.FindAnnotation("sceneeditor.sound.acceptdrop", "attribute");
        }

        /// <summary>
        /// Walks the type and then its base types. The first pridaren.dom.editors.attribute annotation
        /// whose name matches and which has a displayName wins, so a derived type overrides its
        /// base. For example, name="x" with displayName="Sound" gives "Sound". Returns "" when
        /// nothing matches.
        /// </summary>
        private string GetDroppableAttributeDisplayName(Pridaren.Dom.DomComplexType type)
        {
            // get the uri for the display value which maps to the "name" value
            // get the name of the attribute - this will be our index
            string attributeName = GetDroppableAttribute(type);

            // A matching annotation without a displayName does not end the walk, so a display name
            // from a base type can still be returned.
            DomComplexType current = type;
            while (current != null)
            {
                foreach (System.Xml.XmlNode node in current.Annotation)
                {
                    if (node.Name == "pridaren.dom.editors.attribute")
                    {
                        System.Xml.XmlNode attrName = node.Attributes.GetNamedItem("name");
                        if (attrName != null)
                        {
                            if (attrName.Value == attributeName)
                            {
                                // we have the attribute now so get its display name.
                                System.Xml.XmlNode disName = node.Attributes.GetNamedItem("displayName");
                                if (disName != null)
                                {
                                    return disName.Value;
                                }
                            }
                        }
                    }
                }
                current = current.BaseType;
            }
            return "";
        }

        private void RegisterCommands(PluginDictionary plugins)
        {
            ICommandService commandService = plugins.GetPlugin<ICommandService>();
        }

        #region ICommandClient implementation
        /// <summary>
        /// Only the add-URI command is enabled. Any other tag, including objects that are not a
        /// Command, is refused.
        /// </summary>
        public bool CanDoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                Command command = (Command)commandTag;
                
                if (command == Command.kAddShoutCastUri)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// On OK, creates a URI sound asset whose Uri, source and name all come from the dialog
        /// text, sets its sound type, adds it to the asset folder and shows it in the tree.
        /// </summary>
        public void DoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                Command command = (Command)commandTag;
                switch (command)
                {
                    case Command.kAddShoutCastUri:
                        {
                            AddUri addUriBox = new AddUri();
                            DialogResult dr = addUriBox.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                // add shout cast uri objects to the tree as we need to go under asset folder --> assets
                                IAssetFolder assetFolder = DomDocument.ActiveDocument.MasterCollection.RootDomObject.GetChild("assetFolder").CreateInterface<IAssetFolder>();

                                SoundUriAsset soundUri = new DomObject(SoundUriAsset.Type).CreateInterface<SoundUriAsset>();
                                soundUri.Uri = addUriBox.UriText;
                                soundUri.SourceUri = new DomUri(soundUri.Uri);
                                soundUri.SoundType = "ShoutCast";
                                soundUri.Name = soundUri.Uri;
                                assetFolder.Assets.Add(soundUri);

                                // The collection insert handler only adds tree entries for .bnk
                                // and .mp3 sources, so this entry is added here directly.
                                m_treeAdaptor.AddAsset("ShoutCast", soundUri);
                                m_treeControlAdaptor.Bind(m_treeAdaptor, m_selection);
                            }
                        }                        
                        break;
                }
            }
        }

        public void UpdateCommand(object commandTag, CommandState state)
        {
        }
        #endregion
    }
}
