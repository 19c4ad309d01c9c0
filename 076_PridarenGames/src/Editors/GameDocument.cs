using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Games.Editors.Internal;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
	/// <summary>
	///   The EditorDocument for an open game (.gap) file.  Abstracts away a lot of the operations
	///		necessary for dealing with the file system, undo/redo, etc.</summary>
	public class GameDocument : DomDocument, IGameDocument
	{
		/// <summary>
		/// Gets the game at the root of the master collection.</summary>
		public IGame Game
		{
			get { return MasterCollection.RootDomObject.CreateInterface<IGame>(); }
		}

		/// <summary>
		///   Constructor where MasterCollection contains the root
		///		game object</summary>
		/// <param name="masterCollection">Master collection</param>
		/// <param name="editor">Editor in charge of this document</param>
		public GameDocument(DomCollection masterCollection, GameEditor editor)
			:
			base(masterCollection, editor)
		{
		}

		/// <summary>
		///   An empty game has a root plus a game object, asset collection, and root 
		///		layer by default</summary>
		/// <param name="uri">           Path of game file, if exists.  null otherwise</param>
		/// <returns>Dom collection with all these children</returns>
		public static DomCollection CreateCollection(Uri uri)
		{
			// The root is named game in the gap namespace, the same root that sub-documents get,
			// so Write can pick out every game collection in the repository by its IGame root.
			XmlQualifiedName gameQualifiedName = new XmlQualifiedName("game", "gap");
			DomCollection collection = new DomCollection(uri, gameQualifiedName);
			// The namer is attached before any children are created, so every folder below is
			// named through it.
			collection.Namer = new DomUniqueNamer();

			Internal.IGame game = collection.RootDomObject.CreateInterface<Internal.IGame>();
			game.Name = Localization.GameName;

			// create and add game objects folder
			IGameObjectFolder gameObjects = game.CreateChild<IGameObjectFolder>("gameObjectFolder");
			gameObjects.Name = Localization.GameObjects;
			gameObjects.As<IBoundable>().Visible = true;
			game.InternalObject.AddChild("gameObjectFolder", gameObjects.InternalObject);
			game.SetFolder("gameObjectFolder", gameObjects);

			// create and add asset folder
			IAssetFolder assets = game.CreateChild<IAssetFolder>("assetFolder");
            assets.Name = Localization.Assets;
			game.InternalObject.AddChild("assetFolder", assets.InternalObject);
			game.SetFolder("assetFolder", assets);

			// Create and add Prefab folder
            IPrefabFolder prefabFolder = game.CreateChild<IPrefabFolder>("prefabFolder");
            prefabFolder.Name = Localization.PrefabFolderName;
			game.InternalObject.AddChild("prefabFolder", prefabFolder.InternalObject);
			game.SetFolder("prefabFolder", prefabFolder);

            // Create and add Prototype folder
            PrototypeFolder prototypeFolder = game.CreateChild<PrototypeFolder>("prototypeFolder");
            prototypeFolder.Name = Localization.PrototypeFolderName;
            game.InternalObject.AddChild("prototypeFolder", prototypeFolder.InternalObject);
            game.SetFolder("prototypeFolder", prototypeFolder);

			// Only this folder is checked for null; when CreateChild gives none, the game simply
			// has no behavior folder.
			IBehaviorFolder behaviorFolder = game.CreateChild<IBehaviorFolder>("behaviorFolder");
			if (behaviorFolder != null)
			{
                behaviorFolder.Name = Localization.BehaviorFolderName;
				game.InternalObject.AddChild("behaviorFolder", behaviorFolder.InternalObject);
				game.SetFolder("behaviorFolder", behaviorFolder);
			}

			ILayer rootLayer = game.CreateChild<ILayer>("layers");
			rootLayer.Name = Localization.Layers;
			rootLayer.Visibility = true;
			game.InternalObject.AddChild("layers", rootLayer.InternalObject);
			// The folder is registered under rootLayer while the child element is called layers;
			// other code looks it up by the folder key.
			game.SetFolder("rootLayer", rootLayer);

			// create and add grid
			Grid grid = game.CreateChild<Grid>("grid");
			grid.Construct();
			game.InternalObject.AddChild("grid", grid.InternalObject);

			return collection;
		}

		/// <summary>
		///   Creates a sub-document (another DomCollection) with the root layer from the active game (MasterCollection),
		///		with a gap:game rootDomObject, with a new sub-game, sub-grid, and the root layer from the
		///		master game</summary>
		/// <param name="filename">name of game, or file in which it will be stored</param>
		/// <returns>DomCollection newly-created, if game folder found in master collection</returns>
		public DomCollection CreateSubDocumentCollection(string filename)
		{
			// Stays null when the master root has no IGame, so callers must handle a null result.
			DomCollection newCollection = null;

			// find the folder in the master collection
			Internal.IGame masterGame = MasterCollection.RootDomObject.CreateInterface<Internal.IGame>();
			if (masterGame != null)
			{
				// create URI from path
				DomUri gameUri = XmlResourceResolver.MakeUriFromPath(filename);

				// create collection, root obj
				XmlQualifiedName gameQualifiedName = new XmlQualifiedName("game", "gap");
				newCollection = new DomCollection(gameUri.InternalUri, gameQualifiedName);

				// create sub-game object
				Internal.IGame game = newCollection.RootDomObject.CreateInterface<Internal.IGame>();
				game.Name = Localization.GameName;

				// create and add game objects folder
				GameObjectFolder gameObjects = game.CreateChild<GameObjectFolder>("gameObjectFolder");
				gameObjects.Name = Localization.GameObjects;
				gameObjects.As<IBoundable>().Visible = true;
				game.InternalObject.AddChild("gameObjectFolder", gameObjects.InternalObject);
				game.SetFolder("gameObjectFolder", gameObjects);

				// The asset folder, and below it the prototype folder and root layer, are only
				// registered as folders and are not added as children, so the sub-game refers to
				// the master's objects instead of holding copies.
				game.SetFolder("assetFolder", masterGame.GetFolder<IAssetFolder>());

                // prototype folder
                game.SetFolder("prototypeFolder", masterGame.GetFolder<PrototypeFolder>());

				// root folder
				game.SetFolder("rootLayer", masterGame.GetFolder<ILayer>());

				// create and add grid
				Grid grid = game.CreateChild<Grid>("grid");
				grid.Construct();
				game.InternalObject.AddChild("grid", grid.InternalObject);

				// Unlike CreateCollection, the namer is only attached after the children have been
				// created.
				newCollection.Namer = new DomUniqueNamer();
			}

			return newCollection;
		}

		/// <summary>
		///   Writes all sub-files as necessary then writes the document using the base behavior</summary>
		public override bool Write()
		{
			// write all needed sub-files
			List<DomCollection> subCollections = new List<DomCollection>();
			// Sub-collections are gathered into a list first, and none is written while the
			// repository is being enumerated.
			foreach (DomCollection collection in MasterCollection.Repository)
			{
				if (collection != MasterCollection)
				{
					// Only collections whose root yields an IGame count as game sub-files; any
					// other collection is left for its own owner.
					if (collection.RootDomObject.CreateInterface<IGame>() != null)
					{	// add to list
						subCollections.Add(collection);
					}
				}
			}

			foreach (DomCollection collection in subCollections)
			{
				// Read-only sub-files are never written, even when dirty.
				bool writeable = !collection.IsReadOnly;
				if (writeable && DomEditorContext.IsCollectionDirty(collection))
				{
					collection.Write(null);
					// Clearing the dirty flag stops the next save from writing an unchanged
					// sub-file again.
					DomEditorContext.SetDirty(collection, false);
				}
			}

			// write the active game
			return base.Write();
		}

		/// <summary>
		///   The full path of the document.  This property should only be called
		///		by GameEditor, as it also resets the design view text in that case.</summary>
		public override string PathName
		{
			// a link below the resource root (the Uri that UpdateUri gives) is this system's full path
			get { return XmlResourceResolver.ResolvePath(MasterCollection.Uri); }
			set
			{
				// call base
				base.PathName = value;

				GameEditor editor = Editor as GameEditor;
				editor.UpdateDesignViewText();
			}
		}

        public override PropertyDescriptorCollection Settings
        {
            get
            {
                // A new collection is built on each get, so the descriptors always reflect the
                // current grid object.
                return new PropertyDescriptorCollection(GetDocumentProperties());
            }
        }

        protected override void UpdateUri()
        {
            // create URI from path
            DomUri gamePath = XmlResourceResolver.MakeUriFromPath(PathName);
            // The URI is assigned only when it differs from the one derived from PathName.
            if (MasterCollection.Uri != gamePath.InternalUri)
            {
                MasterCollection.Uri = gamePath.InternalUri;
            }
        }

        private PropertyDescriptor[] GetDocumentProperties()
        {
            Internal.IGame game = MasterCollection.RootDomObject.CreateInterface<Internal.IGame>();
            Grid grid = game.GridObject;
            if (grid != null)
            {
                return new PropertyDescriptor[]
                {
                    new BoundPropertyDescriptor(grid, "Size", Localization.Size, Localization.Grid2, Localization.SizeOfGridStep),
                    new BoundPropertyDescriptor(grid, "Subdivisions", Localization.Subdivisions, Localization.Grid2, Localization.NumberOfGridSubdivisions),
                    new BoundPropertyDescriptor(grid, "Height", Localization.Height, Localization.Grid2, Localization.HeightOfGrid),
                    new BoundPropertyDescriptor(grid, "Snap", Localization.Snap, Localization.Grid2, Localization.ToSnapToGrid),
                };
            }
            // Without a grid, the settings list is empty instead of holding descriptors bound to
            // nothing.
            return new PropertyDescriptor[] { };
        }

	}
}
