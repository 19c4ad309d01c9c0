/*
 * A DOM document editor for game files. Init runs only after the base editor initializes, and it
 * then registers image resources, DOM interface adapters, content types for asset file extensions,
 * display proxy shapes and palette types. Finally it subscribes to repository collection
 * insertion. The editor describes itself through EditorInfo, which AssetCommands reads for its
 * menu text. It creates GameDocument collections and documents, clears the repository when a
 * document closes, and moves newly inserted collections into the resource root unless they are
 * untitled.
 */
using System;
using System.IO;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Games.Editors.DisplayProxies;
using Pridaren.Games.Editors.Internal;
using Pridaren.Games.Editors.Linears;
using Pridaren.Utilities;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Editor for Games.
    /// </summary>
    public class GameEditor : DomDocumentEditor
    {
        /// <summary>
        /// The schema namespace key that RegisterInterfaces passes to DomSchemaRegistry.GetSchema.
        /// </summary>
        public const string SchemaNamespace = "gap";

        #region Member Data
        /// <summary>
        /// Set once by the constructor and never changed. Extensions exposes it as the only element
        /// of its array.
        /// </summary>
        private string m_gameFileExtension;
        #endregion

        #region Accessors

        public string GameFileExtension
        {
            get { return m_gameFileExtension; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="gameFileExtension">The file extension used for a game file.</param>
        public GameEditor(string gameFileExtension)
        {
            m_gameFileExtension = gameFileExtension;
        }

        /// <summary>
        /// Handles additional initialization.
        /// </summary>
        /// <param name="plugins">Editor's plugin dictionary</param>
        /// <returns>True if inherited implementation succeededs, otherwise false.</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            // All registration happens only after the base initialization succeeds. If it fails,
            // nothing here is registered and false is returned.
            if (base.Init(plugins))
            {
                RegisterIcons(plugins);
                // RegisterInterfaces requests the schema for SchemaNamespace before the palette
                // step below queries DomSchemaRegistry for complex types.
                RegisterInterfaces();
                RegisterAssetTypes(plugins);
                RegisterProxyShapes();
                // The palette is optional. Without one, no types are added to a palette and
                // PopulateRenderableAssetInfo is called for no type.
                DomPalette palette = plugins.TryGetPlugin<DomPalette>();
                if (palette != null)
                {
                    // register our game types with the palette
                    DomComplexType[] gameTypes = DomSchemaRegistry.GetComplexTypes(GameObject.Type);
                    // Complex types derived from GameObject are both added to the palette and
                    // populated. Types derived from Prefab below are only populated and never
                    // offered in the palette.
                    palette.RegisterTypes(gameTypes);
                    foreach (DomComplexType type in gameTypes)
                    {
                        GameObject.PopulateRenderableAssetInfo(type);
                    }
                    gameTypes = DomSchemaRegistry.GetComplexTypes(Prefab.Type);
                    foreach (DomComplexType type in gameTypes)
                    {
                        GameObject.PopulateRenderableAssetInfo(type);
                    }
                }
                // The private handler just forwards to the virtual OnCollectionInserted, so
                // subclasses can change insertion handling by overriding that method.
                Repository.CollectionInserted += new EventHandler<CollectionEventArgs>(repository_CollectionInserted);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the file type, extensions, icons and document mode of the editor's documents.
        /// </summary>
        public override Sce.Atf.Applications.DocumentClientInfo EditorInfo
        {
            // Builds a new info object on every read from the Type, Extensions, icon and
            // MultiDocument properties below.
            get { return new Sce.Atf.Applications.DocumentClientInfo { FileType = Type, Extensions = Extensions, NewIconName = NewIconName, OpenIconName = OpenIconName, MultiDocument = MultiDocument }; }
        }

        /// <summary>
        /// Gets the editor's type, as it appears in the Choose Template dialog.
        /// </summary>
        public string Type
        {
            get { return Localization.GameEditorType; }
        }

        /// <summary>
        /// Gets the editor's file filter extensions.
        /// </summary>
        public string[] Extensions
        {
            // Returns a new single-element array on each call, holding the extension passed to the
            // constructor.
            get { return new string[] { m_gameFileExtension }; }
        }

        /// <summary>
        /// Gets the editor's new-file icon name.
        /// </summary>
        public string NewIconName
        {
            get { return "Pridaren.Editors.Host.Resources.Document"; }
        }

        /// <summary>
        /// Gets the editor's open-file icon name.
        /// </summary>
        public string OpenIconName
        {
            get { return "Pridaren.Editors.Host.Resources.Folder"; }
        }

        /// <summary>
        /// Indicates whether the editor handles multiple documents (concurrently) per collection.
        /// </summary>
        public bool MultiDocument
        {
            // False means one document per collection.
            get { return false; }
        }

        /// <summary>
        /// Creates a DomCollection that can be displayed by the editor.
        /// </summary>
        /// <param name="uri">The uri of the document to create.</param>
        /// <param name="isNew">True if this DomCollection is to be a new one that will be saved under a new name.</param>
        /// <returns>The new collection.</returns>
        public override DomCollection CreateCollection(Uri uri, bool isNew)
        {
            // The isNew flag is ignored. Only the uri is passed on to
            // GameDocument.CreateCollection.
            return GameDocument.CreateCollection(uri);
        }

        // Trigger the design view to change
        internal void UpdateDesignViewText()
        {
            // The design view is looked up at call time. If no such plugin exists, this method
            // does nothing.
            DesignView designView = Plugins.GetPlugin<DesignView>();
            if (designView != null)
            {
                designView.SetControlText();
            }
        }

        /// <summary>
        /// Create a DomDocument from a DomCollection
        /// </summary>
        /// <param name="collection">The collection to create the DomDocument from.</param>
        /// <returns>An instance of GameDocument that represents the domDocument</returns>
        protected override DomDocument CreateDocument(DomCollection collection)
        {
            // Each document made by this editor is a GameDocument tied back to this editor
            // instance.
            return new GameDocument(collection, this);
        }

        protected override void OnDocumentClosed(DomDocument document)
        {
            // clear the repository
            Repository.Clear();
        }

        protected override Type DocumentType
        {
            // Matches the concrete type that CreateDocument builds.
            get { return typeof(GameDocument); }
        }

        /// <summary>
        /// Implementation of CollectionInserted to handle newly added collections.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Additional information about the event that is being handled.</param>
        protected virtual void OnCollectionInserted(object sender, CollectionEventArgs e)
        {
            // If this collection is not already in our resource root,
            // re-assign its uri to the external uri resulting in it being located in our resource root.
            if (!XmlResourceResolver.IsResourceRootPath(new DomUri(e.NewCollection.Uri.OriginalString)))
            {
                // Leave untitled documents as they are
                if (Path.GetFileNameWithoutExtension(e.NewCollection.Uri.LocalPath).StartsWith(Localization.Untitled))
                {
                    // A collection whose file name without extension starts with the localized
                    // Untitled text keeps its uri even though it lies outside the resource root.
                    // For example, an untitled document with a number appended is left alone.
                    return;
                }
                // Any other collection outside the resource root has its uri rebuilt from its
                // local path through MakeUriFromPath. Collections already under the resource root
                // are not touched.
                e.NewCollection.Uri = XmlResourceResolver.MakeUriFromPath(e.NewCollection.Uri.LocalPath).InternalUri;
            }
        }

        private void repository_CollectionInserted(object sender, CollectionEventArgs e)
        {
            // Subscribed in Init. Routing through the virtual method keeps the event wiring fixed
            // while the behaviour can be overridden.
            OnCollectionInserted(sender, e);
        }

        /// <summary>
        /// Registers icons
        /// </summary>
        /// <param name="plugins">Editor's plugin dictionary</param>
        private void RegisterIcons(PluginDictionary plugins)
        {
            // Unlike the palette and content type service, the image service is fetched with
            // GetPlugin and used without a null check.
            IImageService imageService = plugins.GetPlugin<IImageService>();
            // Each key is a resource name, and AssetCommands registers its menu icons under the
            // asset.png and assetFolder.png keys. Most entries supply one image and pass null for
            // the other two size slots.
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.asset.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.asset.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.assetFolder.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.assetFolder.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.assetRef.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.assetRef.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.assetRef_override.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.assetRef_override.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.assetRef_virtual.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.assetRef_virtual.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.gameObjectFolder.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.gameObjectFolder.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.gameObject.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.gameObject.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.group.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.group.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.locator.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.locator.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.cube_molecule.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.cube_molecule.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.cube_molecule_new.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.cube_molecule_new.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.prefabFolder.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.prefabFolder.png"), null, null);
            // Some keys differ from their source resources: folderRef.png is backed by three sized
            // images, FolderReference16, 24 and 32. The document, documents and linear entries
            // below follow the same three-size pattern.
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.folderRef.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.FolderReference16.png"), GdiUtil.GetImage("Pridaren.Games.Editors.Resources.FolderReference24.png"), GdiUtil.GetImage("Pridaren.Games.Editors.Resources.FolderReference32.png"));
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.ref.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.ref.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.layer.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.layer.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.document.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.Document16.png"), GdiUtil.GetImage("Pridaren.Games.Editors.Resources.Document24.png"), GdiUtil.GetImage("Pridaren.Games.Editors.Resources.Document32.png"));
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.documents.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.SubDocument16.png"), GdiUtil.GetImage("Pridaren.Games.Editors.Resources.SubDocument24.png"), GdiUtil.GetImage("Pridaren.Games.Editors.Resources.SubDocument32.png"));
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.cubes.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.cubes.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.factory.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.factory.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.package.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.package.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.instancer.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.instancer.png"), null, null);
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.linear.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.Linear16.png"), GdiUtil.GetImage("Pridaren.Games.Editors.Resources.Linear24.png"), GdiUtil.GetImage("Pridaren.Games.Editors.Resources.Linear32.png"));
            imageService.RegisterImage("Pridaren.Games.Editors.Resources.polyline.png", GdiUtil.GetImage("Pridaren.Games.Editors.Resources.polyline.png"), null, null);
        }

        /// <summary>
        /// Registers interfaces.
        /// </summary>
        private void RegisterInterfaces()
        {
            // The returned schema is discarded. The call only requests the schema for the
            // namespace before any adapters are bound.
            DomSchemaRegistry.GetSchema(GameEditor.SchemaNamespace);
            // Calls without an argument register the adapter by itself. Calls with a type bind the
            // adapter to that DOM type, and one adapter class may be bound to several types, as
            // BoundingBoxConstraint is to GameObject, GameObjectFolder and FolderRef.
            DomInterfaceRegistry.RegisterInterface<Game>();
            DomInterfaceRegistry.RegisterInterface<Asset>();
            DomInterfaceRegistry.RegisterInterface<AssetFolder>();
            DomInterfaceRegistry.RegisterInterface<GameObject>();
            DomInterfaceRegistry.RegisterInterface<Locator>();
            DomInterfaceRegistry.RegisterInterface<GameObjectFolder>();
            DomInterfaceRegistry.RegisterInterface<GameObjectGroup>();
            DomInterfaceRegistry.RegisterInterface<Prefab>();
            DomInterfaceRegistry.RegisterInterface<PrefabFolder>();
            DomInterfaceRegistry.RegisterInterface<PrefabInstance>();
            DomInterfaceRegistry.RegisterInterface<PrefabOverride>();
            DomInterfaceRegistry.RegisterInterface<PrefabInstanceProperties>(PrefabInstance.Type);
            DomInterfaceRegistry.RegisterInterface<PrototypeFolder>();
            DomInterfaceRegistry.RegisterInterface<PrototypeCategory>();
            DomInterfaceRegistry.RegisterInterface<FolderRef>();
            DomInterfaceRegistry.RegisterInterface<Layer>();
            DomInterfaceRegistry.RegisterInterface<ObjectRef>();
            // Grid support is registered against the Game DOM type in the middle of the interface
            // registrations.
            Grid.Register(Game.Type);
            // GameObject receives the largest set of adapters: properties, constraints, rendering
            // support and the translate, rotate, scale and pivot manipulators.
            DomInterfaceRegistry.RegisterInterface<GameObjectProperties>(GameObject.Type);
            DomInterfaceRegistry.RegisterInterface<TransformConstraint>(GameObject.Type);
            DomInterfaceRegistry.RegisterInterface<BoundingBoxConstraint>(GameObject.Type);
            DomInterfaceRegistry.RegisterInterface<BoundingBoxConstraint>(GameObjectFolder.Type);
            DomInterfaceRegistry.RegisterInterface<BoundingBoxConstraint>(FolderRef.Type);
            DomInterfaceRegistry.RegisterInterface<RenderNameable>(GameObject.Type);
            DomInterfaceRegistry.RegisterInterface<RenderNameable>(GameObjectFolder.Type);
            DomInterfaceRegistry.RegisterInterface<RenderNameable>(FolderRef.Type);
            DomInterfaceRegistry.RegisterInterface<RenderRotatePivot>(GameObject.Type);
            DomInterfaceRegistry.RegisterInterface<RenderBoundable>(GameObject.Type);
            DomInterfaceRegistry.RegisterInterface<RenderBoundable>(GameObjectFolder.Type);
            DomInterfaceRegistry.RegisterInterface<RenderBoundable>(FolderRef.Type);
            DomInterfaceRegistry.RegisterInterface<RenderTransform>(GameObject.Type);
            // CullBoundable goes only to the container types GameObjectFolder and FolderRef, not
            // to GameObject itself.
            DomInterfaceRegistry.RegisterInterface<CullBoundable>(GameObjectFolder.Type);
            DomInterfaceRegistry.RegisterInterface<CullBoundable>(FolderRef.Type);
            DomInterfaceRegistry.RegisterInterface<DisplayProxy>(GameObject.Type);
            DomInterfaceRegistry.RegisterInterface<TranslateManipulator>(GameObject.Type);
            DomInterfaceRegistry.RegisterInterface<RotateManipulator>(GameObject.Type);
            DomInterfaceRegistry.RegisterInterface<ScaleManipulator>(GameObject.Type);
            DomInterfaceRegistry.RegisterInterface<TranslatePivotManipulator>(GameObject.Type);
            // Linear shapes use ControlPoint, which gets a transform, a translate manipulator and
            // a tangent editing manipulator. PolyLine and Curve each get point insertion and an
            // invalidate-linear constraint.
            DomInterfaceRegistry.RegisterInterface<ControlPoint>();
            DomInterfaceRegistry.RegisterInterface<RenderTransform>(ControlPoint.Type);
            DomInterfaceRegistry.RegisterInterface<PolyLine>();
            DomInterfaceRegistry.RegisterInterface<TranslateManipulator>(ControlPoint.Type);
            DomInterfaceRegistry.RegisterInterface<InsertPointManipulator>(PolyLine.Type);
            DomInterfaceRegistry.RegisterInterface<InvalidateLinearConstraint>(PolyLine.Type);
            DomInterfaceRegistry.RegisterInterface<Curve>();
            DomInterfaceRegistry.RegisterInterface<InsertPointManipulator>(Curve.Type);
            DomInterfaceRegistry.RegisterInterface<InvalidateLinearConstraint>(Curve.Type);
            DomInterfaceRegistry.RegisterInterface<EditTangentManipulator>(ControlPoint.Type);
            DomInterfaceRegistry.RegisterInterface<ConstrainToLinear>();
            // Each of the three instancer types is paired with RenderLinearInstances, bound by
            // that instancer's Type.
            DomInterfaceRegistry.RegisterInterface<UniformInstancer>();
            DomInterfaceRegistry.RegisterInterface<RenderLinearInstances>(UniformInstancer.Type);
            DomInterfaceRegistry.RegisterInterface<IntervalInstancer>();
            DomInterfaceRegistry.RegisterInterface<RenderLinearInstances>(IntervalInstancer.Type);
            DomInterfaceRegistry.RegisterInterface<RandomAerialInstancer>();
            DomInterfaceRegistry.RegisterInterface<RenderLinearInstances>(RandomAerialInstancer.Type);
        }

        /// <summary>
        /// Registers asset content types.
        /// </summary>
        /// <param name="plugins">Editor's plugin dictionary</param>
        private static void RegisterAssetTypes(PluginDictionary plugins)
        {
            // Content types are optional. Keys are lowercase extensions without a dot. Every image
            // format maps to "image", including both tif/tiff and jpg/jpeg spellings, and velvabex
            // maps to "geometry".
            ContentTypeService contentTypes = plugins.TryGetPlugin<ContentTypeService>();
            if (contentTypes != null)
            {
                contentTypes.SetContentType("bmp", "image");
                contentTypes.SetContentType("tif", "image");
                contentTypes.SetContentType("tiff", "image");
                contentTypes.SetContentType("png", "image");
                contentTypes.SetContentType("gif", "image");
                contentTypes.SetContentType("dds", "image");
                contentTypes.SetContentType("jpg", "image");
                contentTypes.SetContentType("jpeg", "image");
                contentTypes.SetContentType("velvabex", "geometry");
            }
        }
        private void RegisterProxyShapes()
        {
            // Maps shape names to proxy classes, so DisplayProxyShapeFactory can look up "cube",
            // "sphere", "cone", "cylinder" or "billboard" and get the matching DisplayProxy type.
            DisplayProxyShapeFactory.RegisterProxyShape("cube", typeof(DisplayProxyCube));
            DisplayProxyShapeFactory.RegisterProxyShape("sphere", typeof(DisplayProxySphere));
            DisplayProxyShapeFactory.RegisterProxyShape("cone", typeof(DisplayProxyCone));
            DisplayProxyShapeFactory.RegisterProxyShape("cylinder", typeof(DisplayProxyCylinder));
            DisplayProxyShapeFactory.RegisterProxyShape("billboard", typeof(DisplayProxyBillboard));
        }
        #endregion
    }
}
