/*
 * Wraps a gameType DOM object as a game document. Folders are not held directly: a toc child lists
 * named entries whose location attributes are DomUri links, and GetFolder<T>, GetFolder(string)
 * and SetFolder all read or write those entries, resolving a link on every lookup. The
 * source-control calls all act on one file path, derived from the URI of the DOM collection that
 * holds the game.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Services;
using Pridaren.Collections;

namespace Pridaren.Games.Editors.Internal
{
	public class Game : DomObjectInterface, IGame, Pridaren.Games.Editors.IGame, ISourceControlled
	{
        [DomComplexType("gameType", "gap")]
		public static DomComplexType Type;

        [DomMetaElement("toc", "gameType", "gap")]
		public static DomMetaElement TocElement;

        [DomMetaElement("layers", "gameType", "gap")]
		public static DomMetaElement LayerElement;

		/// <summary>
		/// Accepts gameType and any type derived from it.
		/// </summary>
		protected override bool CanAttach(DomObject domObject)
		{
			return Type.IsAssignableFrom(domObject.Type);
		}

		public string Name
		{
			get
			{
				return InternalObject.GetAttribute("name") as string;
			}
			set
			{
				InternalObject.SetAttribute("name", value);
			}
		}

		#region IGame methods

		/// <summary>
		/// Scans the toc entries in document order and returns the first whose location resolves to
		/// an object offering interface T; entries with no location or an unresolvable link are
		/// skipped, and null comes back when there is no toc or no match.
		/// </summary>
		public T GetFolder<T>() where T : class, IDomObjectInterface
		{
			T termObject = null;

			// get the location of the toc
			DomObject toc = InternalObject.GetChild(TocElement);
			if (toc != null)
			{
				IList<DomObject> entries = toc.GetChildren("entry");

				foreach (DomObject entry in entries)
				{
					DomUri folderLocation = entry.GetAttribute("location") as DomUri;

					if (folderLocation != null)
					{
						DomObject folderObj = folderLocation.Resolve();
						if (folderObj != null)
						{
							termObject = folderObj.CreateInterface<T>();

							// if termObject is not null then let this termObject forward
							if (termObject != null)
							{
								break;
							}
						}
					}
				}
			}

			return termObject;
		}

        /// <summary>
        /// Unlike GetFolder&lt;T&gt;, this matches on the entry's name attribute and returns the
        /// raw resolved DomObject, or null.
        /// </summary>
        public DomObject GetFolder(string folderName)
        {
            return GetEntryLocation(folderName);
        }

        /// <summary>
        /// folderInterface must not be null; its InternalObject is stored as a DomUri in the named
        /// toc entry, and the toc and entry are created when missing.
        /// </summary>
        public void SetFolder(string folderName, IDomObjectInterface folderInterface)
        {
            SetEntry(folderName, folderInterface.InternalObject);
        }

        public Grid GridObject
        {
            get
            {
                return GetChild<Grid>("grid");
            }
        }

		IGrid Pridaren.Games.Editors.IGame.GridObject
		{
			get { return GridObject; }
		}

		/// <summary>
		/// The bookmark folder and the file folder are found through the toc, like the other folders.
		/// </summary>
		public IBookmark RootBookmark
		{
			get { return GetFolder<IBookmark>(); }
		}

		public IFileFolder ProjectFolder
		{
			get { return GetFolder<IFileFolder>(); }
		}

		/// <summary>
		/// A new locator (not yet added) named after the asset and referring to it.
		/// </summary>
		public ILocator CreateLocator(IAsset asset)
		{
			ILocator locator = new DomObject(GameObjectFolder.GameObjectElement, Locator.Type).CreateInterface<ILocator>();
			locator.Name = asset.Name;
			locator.AssetRef.InternalReference = asset.InternalObject;
			return locator;
		}

		/// <summary>
		/// A new, empty group (not yet added to a folder).
		/// </summary>
		public IGameObjectGroup CreateGroup()
		{
			return new DomObject(GameObjectFolder.GameObjectElement, GameObjectGroup.Type).CreateInterface<IGameObjectGroup>();
		}

		#endregion

		#region IGameStructure Members

		/// <summary>
		/// Lists game-object folders first, then prefab folders; the toc, grid and any other
		/// children are left out.
		/// </summary>
		public override IEnumerable<DomObject> GetChildren()
		{
			var children = new List<DomObject>();
			
			children.AddRange(InternalObject.GetChildren("gameObjectFolder"));
			children.AddRange(InternalObject.GetChildren("prefabFolder"));
			

			return children;
		}

		#endregion

		#region ISourceControlled Members

		public DomCollection Collection
		{
			get { return InternalObject.Collection; }
		}

		/// <summary>
		/// Resolves the owning collection's URI string through DomPersister; every source-control
		/// method below passes this single path, and CheckIn wraps it in a one-element array.
		/// </summary>
		public Uri FilePath
		{
			get
			{
				return DomPersister.Resolve(null, Collection.Uri.OriginalString);
			}
		}
		
		public void Add( ISourceControlService service )
		{
			service.Add( FilePath );
		}

		public void Delete( ISourceControlService service )
		{
			service.Delete( FilePath );
		}

		public void CheckIn( ISourceControlService service, string description )
		{
			service.CheckIn( new Uri [] { FilePath }, description );
		}

		public void CheckOut( ISourceControlService service )
		{
			service.CheckOut( FilePath );
		}

		public void GetLatestVersion( ISourceControlService service )
		{
			service.GetLatestVersion( FilePath );
		}

		public void Revert( ISourceControlService service )
		{
			service.Revert( FilePath );
		}

		public SourceControlStatus GetStatus(ISourceControlService service)
		{
			Uri location = DomPersister.Resolve(null, InternalObject.Collection.Uri.OriginalString);
			return service.GetStatus( location );
		}

		#endregion

		#region helpers

        /// <summary>
        /// If several entries share the name, the loop leaves the last of them selected and only
        /// that one is updated; a new entry is created, named and added only when none matches.
        /// </summary>
        private void SetEntry(string entryName, DomObject location)
        {
            DomObject curveGroup = null;
            DomObject toc = InternalObject.GetOrCreateChild(TocElement);
            IList<DomObject> entries = toc.GetChildren("entry");

            foreach (DomObject entry in entries)
            {
                string parsedEntryName = entry.GetAttribute("name") as string;

                if (parsedEntryName == entryName)
                {
                    curveGroup = entry;
                }
            }

            if (curveGroup == null)
            {
                curveGroup = toc.CreateChild("entry");
                curveGroup.SetAttribute("name", entryName);
                toc.AddChild("entry", curveGroup);
            }

            DomUri uri = new DomUri(location);
            curveGroup.SetAttribute("location", uri);
        }

		/// <summary>
		/// The loop has no break: with duplicate names, the last matching entry that has a location
		/// decides the result, even when that location resolves to null.
		/// </summary>
		private DomObject GetEntryLocation(string entryName)
		{
			DomObject fileObject = null;

			// get the toc
			DomObject toc = InternalObject.GetChild(TocElement);
			if (toc != null)
			{
				IList<DomObject> entries = toc.GetChildren("entry");

				// find the named entry
				foreach (DomObject entry in entries)
				{
					string parsedEntryName = entry.GetAttribute("name") as string;

					if (parsedEntryName == entryName)
					{
						DomUri prefabLocation = entry.GetAttribute("location") as DomUri;

						if (prefabLocation != null)
						{
							fileObject = prefabLocation.Resolve();
						}
					}
				}
			}

			return fileObject;
		}
		#endregion
	}
}
