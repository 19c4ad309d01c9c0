/*
 * Shows the asset folder of a document's project in a multi-select tree and puts dropped or
 * inserted assets and asset folders into it. Init builds the tree control, hooks drag-over, drop
 * and mouse-up so each one records the tree item under the pointer in m_lastHit, and registers the
 * control on the left of the host. SelectContext takes the first open context whose master
 * collection's root is a project with an asset folder. Bind attaches the tree adaptor to that
 * folder and the control adaptor to the context's selection, and Unbind detaches both. Dom change
 * events are passed to the tree adaptor, and a reload rebinds when the bound folder has left its
 * collection.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Controls;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Sce.Atf.Controls;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Lists the asset folder of the active document's project (IProject.GetFolder&lt;IAssetFolder&gt;)
    /// in a tree. Assets and folders dropped on it (see AssetDropConverter) go into the folder
    /// under the drop point, or the root asset folder; AssetCommands adds assets through it.</summary>
    public class AssetLister : DomEditor
    {
        protected override bool Init(PluginDictionary plugins)
        {
            m_treeControl = new TreeControl { Text = Localization.Assets, AllowDrop = true, ShowRoot = false };
            m_treeControl.SelectionMode = SelectionMode.MultiExtended;
            m_treeControl.ImageList = ResourceUtil.GetImageList16();
            // Drag events give screen coordinates, so the point is converted to client coordinates
            // before the hit test; Copy is offered only when Convert turns the data into
            // something.
            m_treeControl.DragOver += (s, e) =>
            {
                m_lastHit = m_treeControlAdaptor.GetItemAt(m_treeControl.PointToClient(new Point(e.X, e.Y)));
                e.Effect = Convert(e.Data) != null ? DragDropEffects.Copy : DragDropEffects.None;
            };
            m_treeControl.DragDrop += (s, e) =>
            {
                // The hit item is taken again at the drop point, so Insert, reached through Drop,
                // targets the folder actually dropped on.
                m_lastHit = m_treeControlAdaptor.GetItemAt(m_treeControl.PointToClient(new Point(e.X, e.Y)));
                Drop(Convert(e.Data));
            };
            // Mouse events already give client coordinates; recording the clicked item lets a
            // later insert, such as one from AssetCommands, go into that folder.
            m_treeControl.MouseUp += (s, e) => m_lastHit = m_treeControlAdaptor.GetItemAt(new Point(e.X, e.Y));
            m_treeControlAdaptor = new TreeControlAdaptor<DomObject>(m_treeControl);
            plugins.GetPlugin<IControlHostService>().RegisterControl(m_treeControl, StandardControlGroup.Left,
                ResourceUtil.GetImage16(Resources.PackageImage), this);
            return base.Init(plugins);
        }

        protected override DomEditorContext SelectContext(IEnumerable<DomEditorContext> openContexts)
        {
            foreach (DomEditorContext context in openContexts)
            {
                // The first context that has an asset folder wins; with none, the editor stays
                // without a context.
                if (GetAssetFolder(context.MasterCollection) != null)
                    return context;
            }
            return null;
        }

        protected override void Unbind()
        {
            // Cleared so an insert after rebinding cannot target an item of the previous
            // document's tree.
            m_lastHit = null;
            m_treeControlAdaptor.Bind(null, null);
            m_treeAdaptor.Bind(null);
            m_assetFolder = null;
        }

        protected override void Bind()
        {
            m_assetFolder = GetAssetFolder(Context.MasterCollection);
            // Without an asset folder both adaptors stay unbound and the tree stays empty.
            if (m_assetFolder != null)
            {
                m_treeAdaptor.Bind(m_assetFolder.InternalObject);
                m_treeControlAdaptor.Bind(m_treeAdaptor, Context.Selection);
            }
        }

        protected override bool CanInsert(DomObject domObject)
        {
            // Insert falls back to m_assetFolder, so inserting is allowed only while a folder is
            // bound.
            return m_assetFolder != null && (domObject.CanCreateInterface<IAsset>() || domObject.CanCreateInterface<IAssetFolder>());
        }

        protected override DomObject Insert(DomObject domObject)
        {
            // If the item under the pointer has the folder interface, the object goes there; if it
            // is an asset, or the pointer hit nothing, it goes to the root asset folder.
            IAssetFolder folder = (m_lastHit != null ? m_lastHit.CreateInterface<IAssetFolder>() : null) ?? m_assetFolder;
            IAsset asset = domObject.CreateInterface<IAsset>();
            // An object with IAsset is always added as an asset; otherwise it is added as a
            // folder, which CanInsert has ensured it can be.
            if (asset != null)
                folder.Assets.Add(asset);
            else
                folder.Folders.Add(domObject.CreateInterface<IAssetFolder>());
            return domObject;
        }

        protected override void OnAttributeChanged(object sender, AttributeEventArgs e) { m_treeAdaptor.OnAttributeChanged(sender, e); }
        protected override void OnValueChanged(object sender, ValueEventArgs e) { m_treeAdaptor.OnValueChanged(sender, e); }
        protected override void OnChildInserted(object sender, ChildEventArgs e) { m_treeAdaptor.OnChildInserted(sender, e); }
        protected override void OnChildRemoved(object sender, ChildEventArgs e) { m_treeAdaptor.OnChildRemoved(sender, e); }

        protected override void OnCollectionReloaded(object sender, CollectionEventArgs e)
        {
            // the document was read again (as on opening it): the bound folder is the old tree's
            if (m_assetFolder != null && m_assetFolder.InternalObject.Collection == null)
            {
                // Unbind then Bind looks the folder up again from the root of the context's master
                // collection.
                Unbind();
                Bind();
            }
        }

        /// <summary>
        /// Unloads the documents of the assets under the folder that nothing outside the folder
        /// refers to any more (in a collection still in the repository).</summary>
        public static void UnloadUnusedAssets(IDomObjectInterface assetFolder)
        {
            // Nothing happens when no folder is given or the folder is not in a repository.
            DomObject folder = assetFolder != null ? assetFolder.InternalObject : null;
            DomRepository repository = folder != null ? folder.Repository : null;
            if (repository == null)
                return;
            var unused = new List<DomCollection>();
            DomObject.For(folder, asset =>
            {
                foreach (DomUri reference in asset.GetReferences())
                {
                    DomObject holder = reference.Parent;
                    if (holder != null && !holder.IsDescendantOf(folder) && repository.Contains(holder.Collection))
                        return;
                }
                foreach (Sce.Atf.Pair<DomMetaAttribute, object> attribute in asset.GetAttributes())
                {
                    DomUri source = attribute.Second as DomUri;
                    // Only external URIs that resolve into a collection still in the repository
                    // queue that collection for unloading.
                    if (source != null && source.IsResolvedExternal && repository.Contains(source.ResolvedObject.Collection))
                        unused.Add(source.ResolvedObject.Collection);
                }
            });
            // Collections are removed after the walk has finished rather than while it runs.
            foreach (DomCollection collection in unused)
                repository.Remove(collection);
        }

        private static IAssetFolder GetAssetFolder(DomCollection collection)
        {
            // Null when the root object is not a project or the project has no asset folder.
            IProject project = collection.RootDomObject.CreateInterface<IProject>();
            return project != null ? project.GetFolder<IAssetFolder>() : null;
        }

        private TreeControl m_treeControl;
        private TreeControlAdaptor<DomObject> m_treeControlAdaptor;
        private readonly DomTreeAdaptor m_treeAdaptor = new DomTreeAdaptor();
        private IAssetFolder m_assetFolder;
        /// <summary>
        /// The item under the last drag, drop or mouse-up; the target folder of Insert.
        /// </summary>
        private DomObject m_lastHit;
    }
}
