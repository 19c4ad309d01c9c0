/*
 * The root object of a game document keeps a "toc" child whose "entry" children pair a name with a
 * location URI pointing at a folder. Construct builds the default folders. For each one it creates
 * the child, names it, adds it and registers it through SetFolder, which calls CreateEntry.
 * GetFolder<T> scans the entries in order, resolves each location and returns the first that
 * supports T. CreateSubDocumentCollection builds a new document with its own game objects folder
 * and grid, whose toc points back at this game's asset, prototype, layer and bookmark folders.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using Pridaren.Graphics;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using IAsset = Pridaren.Games.Editors.IAsset;
using IAssetFolder = Pridaren.Dom.Editors.IAssetFolder;
using ILayer = Pridaren.Dom.Editors.ILayer;
using Pridaren.Games.Viewers;
using Pridaren.Games.Editors;

namespace SceneInterfaces
{
    /// <summary>
    /// Interface representing the game root.
    /// </summary>
    public class Game : SourceControlledFile, IGame, IProject, IConstructible, IHierarchical, ISourceControlled
    {
        #region Construction

        [DomComplexType("gameType", "gap")]
        public static DomComplexType Type;
        
        /// <summary>
        /// Accepts only DOM objects whose type is gameType or a type derived from it.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        }
        
        [DomMetaAttribute("name", "gameType", "gap")]
        internal static DomMetaAttribute NameAttribute;

        [DomMetaElement("toc", "gameType", "gap")]
        internal static DomMetaElement TocElement;

        [DomMetaElement("gameObjectFolder", "gameType", "gap")]
        internal static DomMetaElement GameObjectFolderElement;
        
        [DomMetaElement("layers", "gameType", "gap")]
        internal static DomMetaElement LayerElement;

        #endregion

        #region Implementation

        /// <summary>
        /// The file folder is found through the toc, like the other folders.
        /// </summary>
        public IFileFolder ProjectFolder
        {
            // The first toc entry whose location resolves to an IFileFolder; null when there is
            // none.
            get { return GetFolder<IFileFolder>(); }
        }

        /// <summary>
        /// Returns default(T), which is null, when there is no toc or no entry matches. Entries are
        /// resolved one by one in toc order, so earlier entries are loaded even when they don't
        /// fit. Example: with entries gameObjectFolder then assetFolder,
        /// GetFolder&lt;IAssetFolder&gt; resolves both and returns the second.
        /// </summary>
        public T GetFolder<T>() where T : class, IDomObjectInterface
        {
            T result = default(T);
            DomObject toc = InternalObject.GetChild(TocElement);
            if (toc != null)
            {
                IList<DomObject> entries = toc.GetChildren("entry");
                foreach (DomObject entry in entries)
                {
                    DomUri location = entry.GetAttribute("location") as DomUri;
                    if (location != null)
                    {
                        DomObject folder = location.Resolve();
                        if (folder != null)
                        {
                            result = folder.CreateInterface<T>();
                            if (result != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only registers the folder in the toc by creating or updating the named entry. The folder
        /// must be added as a child separately, as Construct does. The interface must be non-null,
        /// since its InternalObject is read.
        /// </summary>
        public void SetFolder(string folderName, IDomObjectInterface folderInterface)
        {
            CreateEntry(folderName, folderInterface.InternalObject);
        }

        public bool CanCreateSubDocument
        {
            get { return true; }
        }

        public DomCollection CreateSubDocumentCollection(string filename)
        {
            // The new collection's base URI comes from the file name. Its root element is "game"
            // in the gap namespace, and a DomUniqueNamer names its objects.
            DomUri baseUri = XmlResourceResolver.MakeUriFromPath(filename);
            XmlQualifiedName mainElement = new XmlQualifiedName("game", "gap");
            DomCollection subCollection = new DomCollection(baseUri.InternalUri, mainElement);
            subCollection.Namer = new DomUniqueNamer();
            Game game = this;
            // The root of the new collection, viewed as a Game.
            Game subGame = subCollection.RootDomObject.CreateInterface<Game>();
            subGame.Name = "Game Document";
            IGameObjectFolder subFolderInterface = subGame.CreateChild<IGameObjectFolder>(GameObjectFolderElement);
            subFolderInterface.Name = ApplicationLocalisation.Instance.GetPhrase("Game Objects");
            subFolderInterface.Visible = true;
            // Like Construct, the folder is created through the new game, then added as a child
            // and registered in its toc.
            subGame.InternalObject.AddChild(GameObjectFolderElement, subFolderInterface.InternalObject);
            subGame.SetFolder("gameObjectFolder", subFolderInterface);

            // These entries store DomUris to this game's own folders, so the sub document refers
            // to them rather than getting folders of its own.
            subGame.SetFolder("assetFolder", game.GetFolder<IAssetFolder>());
            subGame.SetFolder("prototypeFolder", game.GetFolder<IPrototypeFolder>());
            subGame.SetFolder("rootLayer", game.GetFolder<ILayer>());
            // RootBookmark makes this game's bookmark folder first if it has none yet.
            subGame.SetFolder("bookmarks", game.RootBookmark);

            IGrid subGridInterface = subGame.CreateChild<IGrid>("grid");
            // The grid is constructed through its DOM object before being added as the "grid"
            // child.
            subGridInterface.InternalObject.Construct();

            subGame.InternalObject.AddChild("grid", subGridInterface.InternalObject);

            return subCollection;

        }

        public string Name
        {
            get
            {
                return InternalObject.GetAttribute(NameAttribute) as string;
            }
            set
            {
                InternalObject.SetAttribute(NameAttribute, value);
            }
        }

        public IGrid GridObject
        {
            // Found by child name, not through the toc.
            get { return base.GetChild<IGrid>("grid"); }
        }

        public IBookmark RootBookmark
        {
            get
            {
                // The bookmarks folder is created only when the toc has no bookmark entry; the new
                // folder is added as a child and registered in the toc, where later calls find it.
                IBookmark rootBookmark = GetFolder<IBookmark>();
                if (rootBookmark == null)
                {
                    rootBookmark = CreateChild<IBookmark>("bookmarks");
                    rootBookmark.Name = ApplicationLocalisation.Instance.GetPhrase("Bookmarks");
                    InternalObject.AddChild("bookmarks", rootBookmark.InternalObject);
                    SetFolder("bookmarks", rootBookmark);
                }

                return rootBookmark;
            }
        }

        public ILocator CreateLocator(IAsset asset)
        {
            // The locator is built on its own and added to nothing; the caller must place it. Its
            // name is the asset name with the localised "locator" phrase appended directly.
            DomObject locator = new DomObject(Locator.Type);
            locator.Construct();
            Locator locatorInterface = locator.CreateInterface<Locator>();
            locatorInterface.Name = asset.Name + ApplicationLocalisation.Instance.GetPhrase("locator");

            // Set asset reference
            DomObject assetRef = new DomObject(ObjectRef.Type);
            IDomObjectReference assetRefInterface = assetRef.CreateInterface<IDomObjectReference>();
            assetRefInterface.InternalReference = asset.InternalObject;
            locatorInterface.AssetRef = assetRefInterface;

            return locatorInterface;
        }

        public IGameObjectGroup CreateGroup()
        {
            // The group is constructed but not attached to this game, and is always named "group".
            DomObject group = new DomObject(GameObjectGroup.Type);
            group.Construct();
            GameObjectGroup groupInterface = group.CreateInterface<GameObjectGroup>();
            groupInterface.Name = "group";

            return groupInterface;
        }

        #endregion

        #region IConstructible Members

        public void Construct()
        {
            // Each folder follows the same order: create the child, name it, add it, then register
            // it in the toc. The game objects folder is registered first, so GetFolder looks at it
            // before the others.
            Game self = this;

            // Setup the game objects folder
            IGameObjectFolder gameFolderInterface = self.CreateChild<IGameObjectFolder>(GameObjectFolderElement);
            gameFolderInterface.Name = ApplicationLocalisation.Instance.GetPhrase("Game Objects");
            // Visibility is set through the folder's IBoundable view.
            gameFolderInterface.As<IBoundable>().Visible = true;
            self.InternalObject.AddChild("gameObjectFolder", gameFolderInterface.InternalObject);
            self.SetFolder("gameObjectFolder", gameFolderInterface);

            // Setup the assets folder.
            IAssetFolder assetFolderInterface = self.CreateChild<IAssetFolder>("assetFolder");
            assetFolderInterface.Name = ApplicationLocalisation.Instance.GetPhrase("Assets");
            self.InternalObject.AddChild("assetFolder", assetFolderInterface.InternalObject);
            self.SetFolder("assetFolder", assetFolderInterface);

            // Setup the prefab folder.
            IPrefabFolder prefabFolderInterface = self.CreateChild<IPrefabFolder>("prefabFolder");
            prefabFolderInterface.Name = ApplicationLocalisation.Instance.GetPhrase("Prefabs");
            self.InternalObject.AddChild("prefabFolder", prefabFolderInterface.InternalObject);
            self.SetFolder("prefabFolder", prefabFolderInterface);

            // Setup the prototype folder.
            PrototypeFolder prototypeFolderInterface = self.CreateChild<PrototypeFolder>("prototypeFolder");
            prototypeFolderInterface.Name = ApplicationLocalisation.Instance.GetPhrase("Prototypes");
            self.InternalObject.AddChild("prototypeFolder", prototypeFolderInterface.InternalObject);
            self.SetFolder("prototypeFolder", prototypeFolderInterface);

            // Setup the behavior folder.
            IBehaviorFolder behaviorFolderInterface = self.CreateChild<IBehaviorFolder>("behaviorFolder");
            // Only the behaviour folder is checked for null; when it cannot be created, no entry
            // is registered.
            if (behaviorFolderInterface != null)
            {
                behaviorFolderInterface.Name = ApplicationLocalisation.Instance.GetPhrase("Behaviours");
                self.InternalObject.AddChild("behaviorFolder", behaviorFolderInterface.InternalObject);
                self.SetFolder("behaviorFolder", behaviorFolderInterface);
            }

            // Setup the root layer.
            ILayer layerInterface = self.CreateChild<ILayer>("layers");
            layerInterface.Name = ApplicationLocalisation.Instance.GetPhrase("Layers");
            layerInterface.Visible = true;
            self.InternalObject.AddChild("layers", layerInterface.InternalObject);
            self.SetFolder("rootLayer", layerInterface);

            // Setup the root grid
            Grid gridInterface = self.CreateChild<Grid>("grid");
            gridInterface.Construct();
            self.InternalObject.AddChild("grid", gridInterface.InternalObject);
        }

        #endregion

        #region IHierarchical Members

        /// <summary>
        /// Only the game object and prefab folders take part in the hierarchy. The asset,
        /// prototype, behaviour, layer and grid children stay hidden.
        /// </summary>
        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();

            children.AddRange(InternalObject.GetChildren("gameObjectFolder"));
            children.AddRange(InternalObject.GetChildren("prefabFolder"));

            return children;
        }

        #endregion

        #region IAssetContainer Members

        public Uri FilePath
        {
            get
            {
                // Assumes the game is attached to a collection, since Collection is read directly.
                return DomPersister.Resolve(null, Collection.Uri.OriginalString);
            }
        }

        #endregion

        #region IDomObject Members

        public DomCollection Collection
        {
            // Unlike FolderRef, this is the collection holding this object itself.
            get { return InternalObject.Collection; }
        }
        #endregion

        #region Private Helper Functions

        /// <summary>
        /// Calling SetFolder twice with one name replaces the location instead of adding an entry.
        /// Example: "bookmarks" set to a, then to b, leaves one entry pointing at b. If duplicate
        /// names exist, the last one found is updated.
        /// </summary>
        private void CreateEntry(string entryName, DomObject location)
        {
            //  Find if the entry already exists.
            DomObject entry = null;
            // The toc is created on the first registration. GetFolder, by contrast, just returns
            // null while the toc is missing.
            DomObject toc = InternalObject.GetOrCreateChild(TocElement);
            IList<DomObject> entries = toc.GetChildren("entry");
            foreach (DomObject otherChild in entries)
            {
                string otherText = otherChild.GetAttribute("name") as string;
                if (otherText == entryName)
                {
                    entry = otherChild;
                }
            }

            // Create the entry if necessary.
            if (entry == null)
            {
                entry = toc.CreateChild("entry");
                entry.SetAttribute("name", entryName);

                toc.AddChild("entry", entry);
            }

            // Set the new location.
            DomUri newLocation = new DomUri(location);
            entry.SetAttribute("location", newLocation);
        }
        #endregion

    }
}
