/*
 * Represents one streamed sound file that a bank uses, identified for output by its export path
 * and path group. On PS3 and PC the export path, with forward slashes, is the payload and is
 * emitted as null-terminated ASCII; other platforms get no bytes. AddRef and RemoveRef count
 * references. A static switch decides whether StreamInfo is read from the source file when an
 * instance is built, copied, loaded from XML or rescanned.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using SoundFiles;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Pipelines;
using Pridaren.Editors;
using Pridaren.Utilities;

namespace Banks
{
	public class StreamRef : PropertyOwnerBase, IAsset, IReferenceable
	{
		/// <summary>
		/// Every instance shares this switch; when it is false, new instances keep a null
		/// StreamInfo and Rescan leaves the current one alone.
		/// </summary>
		private static bool s_cacheStreamInfo = true;

		private Bank m_bank;
		private string m_sourcePath;
		private String m_exportPath;
		private int m_pathGroup;
		private int m_refs;
		private StreamInfo m_streamInfo;

		public StreamRef( string path ) : this()
		{
			m_sourcePath = path;
			// The export path starts as the bare file name, so "snd/a.wav" exports as "a.wav" with
			// an empty ExportDir.
			m_exportPath = Path.GetFileName( path );
			if( s_cacheStreamInfo ) {
				m_streamInfo = StreamInfo.GetInfo( path );
			}
		}

		/// <summary>
		/// Copies the paths and the group but not the bank; the copy starts with no references and
		/// reads its own StreamInfo from the source path.
		/// </summary>
		public StreamRef( StreamRef other )
		{
			m_sourcePath = other.m_sourcePath;
			m_exportPath = other.m_exportPath;
			m_pathGroup = other.m_pathGroup;
			if( s_cacheStreamInfo ) {
				m_streamInfo = StreamInfo.GetInfo( other.m_sourcePath );
			}
			m_refs = 0;
		}

		public IAsset Clone()
		{
			return new StreamRef( this );
		}

		// Public properties

		public string SourcePath
		{
			get { return m_sourcePath; }
			private set { SetProperty( "SourcePath", ref m_sourcePath, value ); }
		}

		public string ExportDir
		{
			get
			{
				// For "music/a.mp3" this gives "music".
				return Path.GetDirectoryName( m_exportPath ).Replace( '\\', '/' );
			}
			set
			{
				string filename = Path.GetFileName( m_exportPath );
				// Keeps the file name and replaces the directory; going through ExportPath turns
				// any backslashes from Path.Combine into forward slashes.
				ExportPath = Path.Combine( value, filename );
			}
		}

		public string ExportPath
		{
			get { return m_exportPath; }
			set { SetProperty( "ExportPath", ref m_exportPath, value.Replace( '\\', '/' ) ); }
		}

		public int PathGroup
		{
			get { return m_pathGroup; }
			// Clamped to 0-15, so 20 is stored as 15.
			set { SetProperty( "PathGroup", ref m_pathGroup, MathUtil.Clamp( value, 0, 15 ) ); }
		}

		public static bool CacheStreamInfo
		{
			get { return s_cacheStreamInfo; }
			set { s_cacheStreamInfo = value; }
		}

		public StreamInfo StreamInfo
		{
			get { return m_streamInfo; }
		}

		public void Rescan()
		{
			if( s_cacheStreamInfo ) {
				SetProperty( "StreamInfo", ref m_streamInfo, StreamInfo.GetInfo( m_sourcePath ) );
			}
		}

		public void Reload( string path )
		{
			// The source path is set first so Rescan reads the new file.
			SourcePath = path;
			Rescan();
		}

		// Overrides

		public override string ToString()
		{
			return m_exportPath;
		}

		// Static methods

		public static bool CanCreate( string filename )
		{
			// Upper-casing makes the extension check case-insensitive, so ".wav" matches.
			string ext = Path.GetExtension( filename ).ToUpper();
			return ( ext == ".VAG" || ext == ".XVAG" || ext == ".MP3" || ext == ".WAV" || ext == ".VPK" );
		}

		public static StreamRef[] Create( string filename )
		{
			return new StreamRef[] { new StreamRef( filename ) };
		}

		// IAsset Members

		public string Name
		{
			get { return ExportPath; }
			set { ExportPath = value; }
		}

		public Bank Bank
		{
			get { return m_bank; }
			internal set { m_bank = value; }
		}

		public Type GrainType
		{
			get { return typeof( StreamGrain ); }
		}

		public int GetSize( Platform platform )
		{
			// One byte per ASCII character plus the terminating zero, the same length as the array
			// Process returns: "a.wav" gives 6.
			return ( platform == Platform.PS3 || platform == Platform.PC ) ? Encoding.ASCII.GetByteCount( m_exportPath ) + 1 : 0;
		}

		public byte[] Process( Platform platform )
		{
			if( platform == Platform.PS3 || platform == Platform.PC ) {
				byte[] data = new byte[Encoding.ASCII.GetByteCount( m_exportPath ) + 1];
				Encoding.ASCII.GetBytes( m_exportPath, 0, m_exportPath.Length, data, 0 );
				data[data.Length - 1] = 0;
				return data;
			} else {
				return new byte[0];
			}
		}

		public bool IsEquivalentTo( IAsset otherAsset )
		{
			// Source path and StreamInfo are ignored, so two files exported to the same path and
			// group count as equivalent.
			StreamRef other = otherAsset as StreamRef;
			return other != null &&
				this.m_exportPath == other.m_exportPath &&
				this.m_pathGroup == other.m_pathGroup;
		}

		// PropertyOwnerBase overrides

		[field: NonSerialized]
		public new event EventHandler<PropertySetEventArgs> PropertySet;

		/// <summary>
		/// Raises this class's own PropertySet event, which hides the base one.
		/// </summary>
		protected override void OnPropertySet( PropertySetEventArgs e )
		{
			if( PropertySet != null ) {
				PropertySet( this, e );
			}
		}

		// IReferenceable Members

		public void AddRef()
		{
			// Refs decides whether AssetList counts this asset in the output size or drops it in
			// RemoveUnreferenced.
			++m_refs;
			if( ReferenceCountChanged != null ) {
				ReferenceCountChanged( this, EventArgs.Empty );
			}
		}

		public void RemoveRef()
		{
			--m_refs;
			if( ReferenceCountChanged != null ) {
				ReferenceCountChanged( this, EventArgs.Empty );
			}
		}

		public int Refs
		{
			get { return m_refs; }
		}

		public event EventHandler ReferenceCountChanged;

		// XML Reading/Writing

		public void WriteXml( XmlWriter writer, Version fileVersion )
		{
			writer.WriteStartElement( "stream" );
			writer.WriteElementString( "source-path", m_sourcePath );
			writer.WriteElementString( "export-path", m_exportPath );
			writer.WriteElementString( "path-group", m_pathGroup.ToString() );
			writer.WriteFullEndElement();
		}

		public static StreamRef ReadXml( XmlReader reader, Version fileVersion )
		{
			// Returns null without reading anything when the reader isn't on a stream element.
			if( reader.NodeType != XmlNodeType.Element || reader.Name != "stream" ) {
				return null;
			}
			reader.Read();
			// The fields are set directly, bypassing SetProperty, the slash conversion and the
			// 0-15 clamp; Bank stays unset and Refs is zero.
			StreamRef streamRef = new StreamRef();
			streamRef.m_sourcePath = XmlUtil.ReadElement( reader, "source-path" );
			streamRef.m_exportPath = XmlUtil.ReadElement( reader, "export-path" );
			streamRef.m_pathGroup = Int32.Parse( XmlUtil.ReadElement( reader, "path-group" ) );
			XmlUtil.ReadEndElement( reader, "stream" );
			if( s_cacheStreamInfo ) {
				streamRef.m_streamInfo = StreamInfo.GetInfo( streamRef.m_sourcePath );
			}
			return streamRef;
		}

		// Private function

		private StreamRef()
		{
		}
	}
}
