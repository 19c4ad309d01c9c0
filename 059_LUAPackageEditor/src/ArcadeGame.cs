using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace LUAPackageEditor
{
	/// <summary>
	/// ArcadeGame represents a package definition that will be used by the FusionGL
	/// Arcade framework.  ArcadeGames are XML packages that describe the resources 
	/// and scripts that will be needed by the game. 
	/// </summary>
	[XmlRoot("ARCADEGAME")]
	public class ArcadeGame
	{
		// Member data
		private string	m_FileName		= string.Empty;
		/// <summary>
		/// Set by every property setter and by asset edits; only a successful load or save clears
		/// it back to false.
		/// </summary>
		private bool	m_Dirty			= false;

		private string	m_Title			= string.Empty;
		private string	m_Author		= "Anonymous";
		private Version m_GameVersion;
		private Version m_HomeVersion;
		private string	m_LUABootFile	= string.Empty;
		private string	m_LUAUpdateFn	= string.Empty;

		private string	m_PackageRoot	= string.Empty;

		private Hashtable m_AssetDatabase;
		private List<Asset> m_AssetList;

		/// <summary>
		/// ctor
		/// </summary>
		public ArcadeGame( )
		{
			// Defaults for a new package; a loaded file replaces them through the string setters,
			// which call new Version and throw on text that is not a version.
			m_GameVersion = new Version("0.1");
			m_HomeVersion = new Version("0.5"); 
			m_AssetDatabase = new Hashtable();

			// One empty list per registered asset type. The list is filled here but is not read
			// anywhere in this class.
			RegisteredTypeManager typeManager = RegisteredTypeManager.Instance;
			Type[] typeArray = typeManager.GetTypes();
			foreach ( Type type in typeArray )
			{
				ArrayList list = new ArrayList();
				m_AssetDatabase[ type ] = list;
			}
			m_AssetList = new List<Asset>();
		}

		private void OnAssetPropertyChanged( )
		{
			Dirty = true;
		}

		[XmlIgnore]
		internal bool Dirty
		{
			get { return m_Dirty; }
			set { m_Dirty = value; }
		}

		[XmlIgnore]
		internal string FileName
		{
			get { return m_FileName; }
			set 
			{ 
				m_FileName = value;
				Dirty = true;
			}
		}

		/// <summary>
		/// Title of package. Use short, succint one-line descriptions
		/// </summary>
		[XmlElement("TITLE")]
		public string Title
		{
			get { return m_Title; }
			set
			{
				m_Title = value;
				Dirty = true;
			}
		}

		/// <summary>
		/// Author of package. This should be the developer or organization
		/// name. Third-party content creators should have their own entries.
		/// </summary>
		[XmlElement("AUTHOR")]
		public string Author
		{
			get { return m_Author; }
			set
			{
				m_Author = value;
				Dirty = true;
			}
		}

		/// <summary>
		/// Version of game package (content, resources, etc)
		/// </summary>
		[XmlElement("GAMEVERSION")]
		public string GameVersion
		{
			get { return m_GameVersion.ToString(); }
			set
			{
				m_GameVersion = new Version(value);
				Dirty = true;
			}
		}

		/// <summary>
		/// Version of engine assembly that the game is designed to work with
		/// </summary>
		[XmlElement("HOMEVERSION")]
		public string HomeVersion
		{
			get { return m_HomeVersion.ToString(); }
			set
			{
				m_HomeVersion = new Version(value);
				Dirty = true;
			}
		}

		/// <summary>
		/// Package Entry Point. This is a fully qualified file name (i.e.
		/// wrt to game assets' directory) to the main package boot strap
		/// script. The boot-strap script will be executed when all resources
		/// from this game and all its dependent games are loaded. As soon
		/// as the boot-strap script executes, the game engine transfers control
		/// to this package.
		/// </summary>
		[XmlElement("RUN")]
		public string LUABootFile
		{
			get { return m_LUABootFile; } 
			set 
			{ 
				// Stored relative to the package root; a rooted value outside the root is kept
				// whole.
				m_LUABootFile = AbsoluteToRelative(value);
				Dirty = true; 
			} 
		}

		/// <summary>
		/// The Lua function that will be used for updating this package (phsx, input, etc.)
		/// When an Arcade Game is loaded as a home-page for a package, the engine checks 
		/// this function name. If it exists in _G, a variable to 0 is set in the Lua C-State
		/// and passed to the function. 
		/// </summary>
		[XmlElement("EVENT_UPDATE",IsNullable=false)]
		public string LUAUpdateFunction
		{
			get { return m_LUAUpdateFn; }
			set 
			{ 
				m_LUAUpdateFn = value;
				Dirty = true; 
			} 
		}

		/// <summary>
		/// Only these three element names are read or written for this class. Animation and model
		/// assets in the list cannot be serialized here, and RESOURCES entries with other names are
		/// not read.
		/// </summary>
		[XmlArrayItem(typeof(TextureAsset),    ElementName="TEXTURE")]
		[XmlArrayItem(typeof(SoundStreamAsset),ElementName="SOUNDSTREAM")]
		[XmlArrayItem(typeof(SoundBankAsset),  ElementName="SOUNDBANK")]
		[XmlArray ( ElementName="RESOURCES")]
		public List<Asset> Assets
		{
			get
			{
				return m_AssetList;
			}
			set
			{
				// The setter swaps the list as is. Assets in it get no change handler here;
				// CreateFromFile gives loaded assets theirs.
				m_AssetList = value;
			}
		}

		public void AddAsset( string fileName, string name )
		{
			Asset asset = AssetFactory.CreateFromFile( fileName );

			asset.Name = name;
			asset.SourceFile = AbsoluteToRelative(fileName);
			// The handler is attached before the duplicate check, so an asset that is not added
			// still holds this handler.
			asset.OnPropertyChanged +=new Asset.PropertyChangedDelegate(OnAssetPropertyChanged);

			// Contains uses reference equality because Asset does not override Equals. A new
			// instance is never already in the list, so the same file and name can be added twice.
			if ( m_AssetList.Contains( asset ) == false )
			{
				m_AssetList.Add( asset );
				Dirty = true;
			}
		}

		/// <summary>
		/// Remove an asset from the resources list
		/// </summary>
		/// <param name="fileName">Asset path and file name (i.e. "..\assets\textures\black.jpg")</param>
		/// <param name="name">Asset name (i.e. "BlackTex")</param>
		public void RemoveAsset( string fileName, string name )
		{
			// Matching uses the relative form, because that is how SourceFile is stored.
			string relativeFileName = AbsoluteToRelative(fileName);

			// Find the index of the asset to remove
			int index=0;
			int foundIndex = -1;
			foreach (Asset existingAsset in m_AssetList )
			{
				if ( existingAsset.Name == name  &&
					 existingAsset.SourceFile == relativeFileName)
				{
					foundIndex = index;
					break;
				}
				index++;
			}
			// Remove it 
			if ( foundIndex >=0 )
				m_AssetList.RemoveAt( foundIndex );
			
			// Marked dirty even when nothing matched and nothing was removed.
			Dirty = true;
		}

		internal static string GetRelativePath( string rootPath, string FilePath )
		{
			// Return the full file path if it's a rooted (absolute) path
			if ( System.IO.Path.IsPathRooted( FilePath )==false)
			{
				// Relative paths pass through unchanged. For example, "tex\\a.jpg" stays
				// "tex\\a.jpg".
				return FilePath;
			}
			else
			{
				// A rooted path under rootPath is made relative to it; any other rooted path is
				// returned whole. For example, root "C:\\pkg" and "C:\\pkg\\tex\\a.jpg" give
				// "tex\\a.jpg".
				return FileUtils.GetRelativePath( rootPath, FilePath );
			}
		}

		internal string AbsoluteToRelative( string FilePath )
		{
			return GetRelativePath( m_PackageRoot, FilePath ).Replace("/","\\");
		}

		/// <summary>
		/// Static factory method to create a new empty instance
		/// </summary>
		/// <param name="name">Title of the package</param>
		static public ArcadeGame Create( string name, string rootDir )
		{
			ArcadeGame instance = new ArcadeGame(  );
			
			// The root is set straight into the fields, so Dirty stays false for a new package
			// until something is edited.
			instance.m_FileName = rootDir+"\\"+name + ".xml";

			instance.m_PackageRoot = rootDir;

			return instance;
		}

		static public ArcadeGame CreateFromFile( string filename )
		{
			ArcadeGame instance = null;

			XmlSerializer xmlSerializer = new XmlSerializer( typeof(ArcadeGame));
			System.IO.FileStream fileStream = null;

			try
			{
				fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				// The serializer runs the setters, so LUABootFile is made relative against an
				// empty root here. m_PackageRoot is only set after deserialization.
				instance = (ArcadeGame) xmlSerializer.Deserialize( fileStream );
				instance.m_FileName = filename;
				instance.m_PackageRoot = System.IO.Path.GetDirectoryName(filename);
				// Loaded assets get the change handler that AddAsset gives a new one.
				foreach ( Asset asset in instance.m_AssetList )
					asset.OnPropertyChanged +=new Asset.PropertyChangedDelegate(instance.OnAssetPropertyChanged);
				// Cleared last, because the setters run during deserialization have already set
				// Dirty.
				instance.Dirty = false;
			}
			catch (Exception e )
			{
				System.Windows.Forms.MessageBox.Show( String.Format("Unable to load file {0}.\n{1}",filename, e.Message), 
					"Open Package File", 
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error);
			}
			finally
			{
				if ( fileStream != null )
					fileStream.Close();
			}
		
			// Null when the file could not be opened or parsed. The error has already been shown
			// to the user.
			return instance;
		}

		public void Save( string fileName )
		{
			XmlSerializer xmlSerializer = new XmlSerializer( typeof(ArcadeGame));
			System.IO.FileStream fileStream = null;
			try
			{
				// Serialized in memory first, so a failure leaves an existing file untouched.
				// FileMode.Create then replaces the file in full, so no leftover bytes from a
				// longer earlier file remain.
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
				xmlSerializer.Serialize( memoryStream, this );
				fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
				memoryStream.WriteTo( fileStream );
				m_FileName = fileName;
				// Only reached when Serialize did not throw. After a failure, Dirty and the file
				// name stay as they were.
				Dirty = false;
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show( String.Format("Unable to save file. {0}",e.Message), 
					"Save Package File", 
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error);
			}
			finally
			{
				if (fileStream != null )
					fileStream.Close();
			}
		}
	}
}
