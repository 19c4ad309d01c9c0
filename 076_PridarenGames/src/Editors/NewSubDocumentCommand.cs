/*
 * Registers three editor commands: create a new sub-document, resolve folder references and
 * unresolve folder references. Each command acts on the active DomEditor's selection. DoCommand
 * reports whether a command applies through CanDo, and DoAfterCommand checks CanDo again before
 * dispatching on the command tag. Both methods rebuild the selected IFolderRef list on every call.
 * Creating a sub-document writes a new collection to the repository and can link it into the
 * master game through a new folder reference.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using Pridaren.Collections;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors.Internal;
using Pridaren.Games.Viewers;


namespace Pridaren.Games.Editors
{
	public class NewSubDocumentCommand : EditorCommandPlugin
	{
		/// <summary>
		/// Tags start at 10, so ResolveReference is 11 and UnresolveReference is 12. These are the
		/// values the incoming object tag is cast back to everywhere below.
		/// </summary>
		enum Command
		{
			NewSubDocument = 10,
			ResolveReference,
			UnresolveReference
		}

		private object[] Commands = { Command.NewSubDocument };
		private GameEditor m_gameEditor;
		private IFileDialogService m_fileDialogService;

		#region Overrides

		/// <summary>
		/// When base initialisation fails, this returns false before any lookup or registration.
		/// Otherwise the plugin registers itself as the handler for all three commands.
		/// </summary>
		protected override bool Init(PluginDictionary plugins)
		{
			if (!base.Init(plugins))
			{
				return false;
			}
			m_gameEditor = plugins.GetPlugin<GameEditor>();
			m_fileDialogService = plugins.GetPlugin<IFileDialogService>();
			
			CommandService.RegisterCommand(Command.NewSubDocument, StandardMenu.File, StandardCommandGroup.FileNew, Localization.Document, Localization.Docuemnt, Keys.None, 
				"Pridaren.Games.Editors.Resources.documents.png", CommandVisibility.Menu | CommandVisibility.Toolbar, this);
			CommandService.RegisterCommand(Command.ResolveReference, StandardMenu.Edit, StandardCommandGroup.EditPreferences, Localization.Reference, Localization.Reference, this);
			CommandService.RegisterCommand(Command.UnresolveReference, StandardMenu.Edit, StandardCommandGroup.EditPreferences, Localization.UnresolveReference, Localization.UnresolveReference, this);
			return true;
		}

		/// <summary>
		/// The doing flag is not consulted. The result is only CanDo's verdict for the current
		/// selection.
		/// </summary>
		protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
		{
			List<IFolderRef> selectedRefs = new List<IFolderRef> (GetSelectedReference (editor));
			return CanDo(commandTag, selectedRefs);
		}

		protected override void DoAfterCommand(object commandTag, DomEditor editor)
		{
			List<IFolderRef> selectedRefs = new List<IFolderRef>(GetSelectedReference(editor));
			GameDocument gameDocument = editor.Context as GameDocument;

			// Re-checking here means a command that no longer applies to the selection does
			// nothing.
			bool visible = CanDo(commandTag, selectedRefs);
			if (visible)
			{
				switch ((Command)commandTag)
				{
					case Command.NewSubDocument:
						CreateNewSubDocument(editor, gameDocument);
						break;
					case Command.ResolveReference:
						ResolveReferences(selectedRefs);
						break;
					case Command.UnresolveReference:
						UnresolveReferences(editor, selectedRefs, gameDocument);
						break;
				}
			}
		}

		/// <summary>
		/// The save dialog starts with an empty name, and nothing changes unless it returns OK.
		/// </summary>
		private void CreateNewSubDocument(DomEditor editor, GameDocument gameDocument)
		{
			string filename = string.Empty;
			string filterString = DomDocumentEditor.GetFilterString(m_gameEditor);
			if (m_fileDialogService.SaveFileName(ref filename, filterString) == DialogResult.OK)
			{
				DomRepository repository = DomEditor.Repository;
				DomCollection newSubCollection = gameDocument.CreateSubDocumentCollection(filename);
				// Any collection already held under the same URI is removed first, so the
				// repository ends up with only the new one, which is then added and written out.
				DomCollection tmpSubCollection = repository[newSubCollection.Uri];
				if (tmpSubCollection != null)
				{
					repository.Remove(tmpSubCollection);
				}
				repository.Add(newSubCollection);
				repository.WriteCollection(newSubCollection);

				// On Yes, a folder reference is created in the master game's object folder and
				// pointed at the new sub-game's object folder. Every IConstructible on that folder
				// is then constructed.
				if (MessageBox.Show(Localization.ThisDocument, Localization.CreateReference, MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					IGame game = gameDocument.MasterCollection.RootDomObject.CreateInterface<IGame>();
					IFolderRef folderRef = CreateReference (filename, game);

					if (folderRef != null)
					{
						IGame subGame = newSubCollection.RootDomObject.CreateInterface<IGame>();

						IGameObjectFolder subGameObjectFolder = subGame.GetFolder<IGameObjectFolder>();
						folderRef.InternalReference = subGameObjectFolder.InternalObject;

						IGameObjectFolder gameObjectFolder = folderRef.Reference;
						if (gameObjectFolder != null)
						{
							IEnumerable<IConstructible> constructibles = gameObjectFolder.InternalObject.CreateInterfaces<IConstructible>();
							foreach (IConstructible constructor in constructibles)
							{
								constructor.Construct();
							}
						}
					}
				}
			}
		}

		private static void ResolveReferences(List<IFolderRef> selectedRefs)
		{
			foreach (IFolderRef folder in selectedRefs)
			{
				folder.Resolve();
			}
		}

		/// <summary>
		/// For a dirty, writable collection the user is asked first. Yes writes it, No unresolves
		/// without saving, and Cancel ends the loop, leaving that reference and later ones
		/// resolved. The unused-asset sweep of the master game's asset folder still runs after a
		/// Cancel.
		/// </summary>
		private static void UnresolveReferences(DomEditor editor, List<IFolderRef> selectedRefs, GameDocument gameDocument)
		{
			foreach (IFolderRef folder in selectedRefs)
			{
				DomCollection collection = folder.InternalReference.Collection;
				if (DomEditorContext.IsCollectionDirty(collection) && !collection.IsReadOnly)
				{
					DialogResult result = MessageBox.Show (collection.Uri + Localization.Res, Localization.UnresolveReferencesRes, MessageBoxButtons.YesNoCancel);
					if (result == DialogResult.Yes)
					{
						collection.Write((Stream)null);
					}
					else if (result == DialogResult.Cancel)
					{
						break;
					}
				}
				folder.Unresolve();
			}
			IGame game = gameDocument.MasterCollection.RootDomObject.CreateInterface<IGame>();
			AssetLister.UnloadUnusedAssets(game.GetFolder<IAssetFolder>());
		}

		/// <summary>
		/// NewSubDocument is always allowed. Resolve needs a non-empty selection whose references
		/// all have a null InternalReference, and Unresolve needs them all non-null. For example,
		/// selecting one resolved and one unresolved reference disables both commands.
		/// </summary>
		private bool CanDo(object commandTag, ICollection<IFolderRef> selectedRefs)
		{
			bool visible = true;

			if ((Command)commandTag == Command.ResolveReference)
			{
				if (selectedRefs.Count > 0)
				{
					foreach(IFolderRef folder in selectedRefs)
					{
						if (folder.InternalReference != null)
						{
							visible = false;
							break;
						}
					}
				}
				else
				{
					visible = false;
				}
			}
			else if ((Command)commandTag == Command.UnresolveReference)
			{
				if (selectedRefs.Count > 0)
				{
					foreach(IFolderRef folder in selectedRefs)
					{
						if (folder.InternalReference == null)
						{
							visible = false;
							break;
						}
					}
				}
				else
				{
					visible = false;
				}
			}
			return visible;
		}

		/// <summary>
		/// An unknown tag yields an empty name.
		/// </summary>
		protected override string GetCommandName(object commandTag, DomEditor editor)
		{
			switch ((Command)commandTag)
			{
				case Command.NewSubDocument:
					return Localization.SubDocument;
				case Command.ResolveReference:
					return Localization.References;
				case Command.UnresolveReference:
					return Localization.UnresolveReferences;
				default:
					return "";
			}
		}

		/// <summary>
		/// Resolve and unresolve are offered in the context menu only when the clicked DOM object
		/// can present an IFolderRef. Otherwise the shared empty list is returned.
		/// </summary>
		public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
		{
			DomEditor editor = target as DomEditor;
			if (editor != null)
			{
				DomObject domObject = clicked as DomObject;
				if (domObject != null)
				{
					if (domObject.CanCreateInterface<IFolderRef>())
					{
						return new object[]{Command.ResolveReference, Command.UnresolveReference};
					}
				}
			}
			return CommandPlugin.EmptyCommandList;
		}

		#endregion

		/// <summary>
		/// Takes the last object of each selected path and keeps only those that yield an
		/// IFolderRef. An empty selection gives an empty list.
		/// </summary>
		private ICollection<IFolderRef> GetSelectedReference(DomEditor editor)
		{
			List<IFolderRef> result = new List<IFolderRef> ();
			if (editor.LogicalSelection.Count > 0)
			{
				foreach (Path<DomObject> path in editor.LogicalSelection)
				{
					IFolderRef folder = path.Last.CreateInterface<IFolderRef>();
					if (folder != null)
					{
						result.Add (folder);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds an in-memory collection at a URI made from the path, with a gap:gameObjectFolder
		/// root. That root folder is named "root" when the interface can be created.
		/// </summary>
		private DomCollection CreateCollection(string filename)
		{
			DomUri uri = XmlResourceResolver.MakeUriFromPath(filename);
			XmlQualifiedName rootElemPath = new XmlQualifiedName("gameObjectFolder", "gap");
			DomCollection collection = new DomCollection(uri.InternalUri, rootElemPath);
			IGameObjectFolder subGameObjectFolder = collection.RootDomObject.CreateInterface<IGameObjectFolder>();
			if (subGameObjectFolder != null)
			{
				subGameObjectFolder.Name = "root";
			}
			return collection;
		}

		/// <summary>
		/// Returns null when game is null. Otherwise the reference is created under the game object
		/// folder, its constructors are run, and it is added to FolderRefs. It is then named after
		/// the file without its extension, so "levels/forest.xml" becomes "forest".
		/// </summary>
		private IFolderRef CreateReference(string fn, IGame game)
		{
			IFolderRef folderReference = null;
			if (game != null)
			{
				folderReference = game.GetFolder<IGameObjectFolder>().CreateChild<IFolderRef>(GameObjectFolder.FolderRefElement);
				if (folderReference != null)
				{
					IEnumerable<IConstructible> constructors = folderReference.InternalObject.CreateInterfaces<IConstructible>();
					foreach (IConstructible constructor in constructors)
					{
						constructor.Construct();
					}
					game.GetFolder<IGameObjectFolder>().FolderRefs.Add(folderReference);
					folderReference.Name = Path.GetFileNameWithoutExtension(fn);
				}
			}
			return folderReference;
		}
	}
}
