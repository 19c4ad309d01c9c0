using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace LUAPackageEditor
{
	/// <summary>
	/// Package represents a package definition that will be used by the FusionGL
	/// Asset Library.  Package's are XML files that describe the resources 
	/// and scripts that will be needed by the game. 
	/// </summary>
	[XmlRoot("PACKAGE")]
	public class Package
	{
		// Member data
		protected bool	m_Dirty			= false;
		/// <summary>
		/// One empty list per registered asset type. The list is filled here but is not read
		/// anywhere in this class.
		/// </summary>
		protected Hashtable m_AssetDatabase;
		protected List<Asset> m_AssetList;
		protected string	m_FileName		= string.Empty;
		protected string	m_PackageRoot	= string.Empty;

		/// <summary>
		/// ctor
		/// </summary>
		public Package( )
		{
			m_AssetDatabase = new Hashtable();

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

		/// <summary>
		/// Virtual so ArcadePackage can include the header's own changes in the dirty state.
		/// </summary>
		[XmlIgnore]
		internal virtual bool Dirty
		{
			get 
			{
				return m_Dirty;
			}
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
		/// Serializes all five asset kinds. A list entry of any other Asset type makes Serialize
		/// throw, which Save reports to the user.
		/// </summary>
		[XmlArrayItem(typeof(TextureAsset),    ElementName="TEXTURE")]
		[XmlArrayItem(typeof(SoundStreamAsset),ElementName="SOUNDSTREAM")]
		[XmlArrayItem(typeof(SoundBankAsset),  ElementName="SOUNDBANK")]
		[XmlArrayItem(typeof(AnimationAsset),  ElementName="ANIMATION")]
		[XmlArrayItem(typeof(ModelAsset),      ElementName="MODEL")]
		[XmlArray ( ElementName="RESOURCES")]
		public List<Asset> Assets
		{
			get
			{
				return m_AssetList;
			}
			set
			{
				m_AssetList = value;
			}
		}

		public void AddAsset( string fileName, string name )
		{
			Asset asset = AssetFactory.CreateFromFile( fileName );

			asset.Name = name;
			asset.SourceFile = AbsoluteToRelative(fileName);
			// The handler is attached before the duplicate check. Contains uses reference
			// equality, so a new asset is always added.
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
				return FilePath;
			}
			else
			{
				// A rooted path under rootPath is made relative to it; any other rooted path is
				// returned whole.
				return FileUtils.GetRelativePath( rootPath, FilePath );
			}
		}

		/// <summary>
		/// Uses the static FileUtils.PackageRoot, as the header does, since m_PackageRoot is never
		/// set in this class.
		/// </summary>
		public string AbsoluteToRelative( string FilePath )
		{
			return FileUtils.AbsoluteToRelative( FilePath ).Replace("/","\\");
		}

		public void Save( string fileName )
		{
			// GetType() makes derived types such as ArcadePackage serialize with their own
			// elements.
			XmlSerializer xmlSerializer = new XmlSerializer( GetType() );
			System.IO.FileStream fileStream = null;
			try
			{
				// CreateNew for a new file and Truncate for an existing one, so the file is fully
				// replaced either way. Another process creating the file between the check and the
				// open makes the open throw.
				System.IO.FileMode fileMode = System.IO.FileMode.CreateNew;
				if ( System.IO.File.Exists( fileName ) )
					fileMode = System.IO.FileMode.Truncate;

				fileStream = new System.IO.FileStream(fileName, fileMode, System.IO.FileAccess.Write);
				xmlSerializer.Serialize( fileStream, this );
				m_FileName = fileName;
				// Through the virtual setter, so ArcadePackage also clears the header's flag.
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

	/// <summary>
	/// Same root name as Package, so both write a PACKAGE element. Which one a file is depends on
	/// the type used to read it.
	/// </summary>
	[XmlRoot("PACKAGE")]
	public class ArcadePackage : Package
	{
		/// <summary>
		/// The header is serialized inside the package as an ARCADEGAME element.
		/// </summary>
		internal Header m_Header;

		public ArcadePackage(  ) : base()
		{
			m_Header = new Header();
		}

		[XmlElement(ElementName = "ARCADEGAME")]
		public Header HeaderElement
		{
			get { return m_Header; }
			set { m_Header = value; }
		}
 
		[XmlIgnore]
		internal override bool Dirty
		{
			get 
			{
				bool retVal = m_Dirty;

				// Header edits do not touch the package's own flag, so the two flags are combined
				// here.
				if ( (m_Header != null) && (m_Header.Dirty) )
				{
					retVal = true;
				}
				
				return retVal;
			}
			set 
			{ 
				m_Dirty = value;
				// Clearing the package after a save also clears the header, so it does not report
				// as dirty again.
				if (m_Header != null )
					m_Header.Dirty = value;
			}
		}
	}

	/// <summary>
	/// NOTE: This class is included in the ArcadePackage
	/// </summary>
	public class Header
	{
		// Member data
		private string	m_Title			= string.Empty;
		private string	m_Author		= "Anonymous";
		private Version m_PackageVersion;
		private Version m_HomeVersion;
		private string	m_LUABootFile	= string.Empty;
		private string	m_LUAUpdateFn	= string.Empty;
		private Package m_Package;
		private bool	m_Dirty			= false;


		/// <summary>
		/// ctor
		/// </summary>
		public Header( )
		{
			m_PackageVersion = new Version("0.1");
			// The default HOMEVERSION differs from ArcadeGame, which uses 0.5.
			m_HomeVersion = new Version("0.8"); 
		}
		
		[XmlIgnore]
		public bool Dirty
		{
			get { return m_Dirty; }
			set { m_Dirty = value; }
		}

		[XmlIgnore]
		public Package ParentPackage
		{
			get { return m_Package; }
			set { m_Package = value; }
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
		/// Version of "package content" for X-package dependency checking
		/// </summary>
		[XmlElement("PACKAGEVERSION")]
		public string PackageVersion
		{
			get { return m_PackageVersion.ToString(); }
			set
			{
				m_PackageVersion = new Version(value);
				Dirty = true;
			}
		}

		/// <summary>
		/// Version of engine assembly that the package is designed to work with.
		/// Useful as an Assert. 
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
		/// from this package and all its dependent packages are loaded. As soon
		/// as the boot-strap script executes, the game engine transfers control
		/// to this package.
		/// </summary>
		[XmlElement("RUN")]
		public string LUABootFile
		{
			get { return m_LUABootFile; } 
			set 
			{ 
				// This uses the static FileUtils.PackageRoot, not the parent package's root, so it
				// depends on that global being set first.
				m_LUABootFile = FileUtils.AbsoluteToRelative(value);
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

	}
}
