/*
 * Holds the tool configuration as an XML document loaded from a file or stream and written back
 * with Write, exposing the last project path and the copy flag to a property grid. ApplyChanges
 * builds a list of template folders and files, copies each into the project path through
 * TemplateCopy, then patches a localisation batch file in the copied build folder. Each copied
 * file is passed to FileCopyState, so FileCopying and ApplyFinished show how far a run has got.
 * HdkRoot must be set before ApplyChanges, because both the template location and the [HDKRoot]
 * token depend on it.
 */
using System;
using System.IO;
using System.Xml;
using Home.Core;
using Home.Core.FileUtils;
using Home.Editors;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace HDKConfigurator
{
	/// <summary>
	/// Loads and saves config from the HDK Configurator dialog,
	/// HomeToolsConfig.xml.
	/// </summary>
	public class HDKConfiguration
	{
		private string		_hdkRoot = "";
		private bool		_copyFilesToProjectPath	= true;
		private bool		_applyFinished;
		private FileInfo	_fileCopying;
		private XmlDocument	_doc;

		/// <summary>
		/// Returns the last Path under ProjectRoots, creating ProjectRoots and an empty Path when
		/// they are missing, so even reading LastPath can change the document; throws if the
		/// HomeToolsConfig root is absent.
		/// </summary>
		XmlNode				LastPathNode
		{
			get
			{
				XmlNode toolnode = _doc.SelectSingleNode( "HomeToolsConfig" );
				if (toolnode == null)
				{
					throw new Exception( "HomeToolsConfig root node not found in config doc." );
				}
				XmlNode node = toolnode.SelectSingleNode( "ProjectRoots" );
				if( node == null )
				{
					node = _doc.CreateElement( "ProjectRoots" );
					toolnode.AppendChild( node );
				}
				XmlNodeList nodes = node.SelectNodes( "Path" );
				if( nodes.Count == 0 )
				{
					XmlNode newPath = _doc.CreateElement( "Path" );
					newPath.InnerText = "";
					node.AppendChild( newPath );
					return newPath;
				}
				else
					return nodes[nodes.Count-1];
			}
		}

		/// <summary>
		/// For example, "[HDKRoot]/../MyProject" with _hdkRoot "C:/tools" becomes
		/// "C:/tools/../MyProject" before PathUtils.Simplify is applied.
		/// </summary>
		string RelativeToAbsolute( string relative )
		{
			string absolute = relative.Replace( "[HDKRoot]", _hdkRoot );
			return PathUtils.Simplify( absolute );
		}

		internal HDKConfiguration( string filename )
		{
			_doc = new XmlDocument();
			_doc.Load( filename );
		}

		public HDKConfiguration( Stream stream )
		{
			_doc = new XmlDocument();
			_doc.Load( stream );
		}


		/// <summary>
		/// Saves the config
		/// </summary>
		/// <param name="stream">The stream to write the config out to</param>
		public void Write( Stream stream )
		{
			_doc.Save( stream );
		}

		[Description( "PROJECT_PATH_DESCRIPTION" )]
		[DisplayName( "PROJECT_PATH_DISPLAYNAME" )]
		[Editor( typeof( Home.Editors.UiFolderChooser ), typeof( System.Drawing.Design.UITypeEditor ) )]
		[Category( "HDK_CONFIGURATION_CATEGORY" )]
		public string LastPath
		{
			get
			{
				return LastPathNode.InnerText;
			}
			set
			{
				LastPathNode.InnerText = value;
			}
		}


		[Browsable( false )]
		public string HdkRoot
		{
			get { return _hdkRoot; }
			set { _hdkRoot = value; }
		}

		[Category( "HDK_CONFIGURATION_CATEGORY" )]
		[Description( "COPY_FILES_DESCRIPTION" )]
		[DisplayName( "COPY_FILES_DISPLAYNAME" )]
		public bool CopyFilesToProjectPath
		{
			get { return _copyFilesToProjectPath; }
			set { _copyFilesToProjectPath = value; }
		}

		internal bool ApplyFinished { get { return _applyFinished; } }
		internal FileInfo FileCopying { get { return _fileCopying; } }

		public void FileCopyState( FileInfo fi )
		{
			_fileCopying = fi;
		}

		public void ApplyChanges()
		{
			// Cleared first so that anything reading ApplyFinished sees the run as unfinished
			// until the final line.
			_applyFinished = false;
			
			List<String> toBeCopied = new List<string>();

			string templatesource = CopyUtils.CombinePaths( _hdkRoot, "/../ProjectTemplate/" );
			// With no ProjectTemplate folder, the artsource, build and intermediate folders under
			// the root's parent are copied instead.
			if( !Directory.Exists( templatesource ) )
			{
				Console.WriteLine( "Project template does not exist, using current project directory instead." );
				
				//If there is no template to work from we will use an assuption that the user
				//is using the shipped structure

				templatesource = CopyUtils.CombinePaths( _hdkRoot, "../" );
				templatesource = PathUtils.Simplify( templatesource );

				toBeCopied.Add( CopyUtils.CombinePaths( templatesource, "/artsource/" ) );

				toBeCopied.Add( CopyUtils.CombinePaths( templatesource, "/build/" ) );

				toBeCopied.Add( CopyUtils.CombinePaths( templatesource, "/intermediate/" ) );
			}
			else
			{

				// Folders get a trailing slash, which makes TemplateCopy walk them recursively;
				// files are copied one by one.
				foreach( string dir in Directory.GetDirectories( templatesource ) )
				{
					toBeCopied.Add( dir + "/" );
				}
				foreach( string file in Directory.GetFiles( templatesource ) )
				{
					toBeCopied.Add( file );
				}
			}

			// LastPath may hold the [HDKRoot] token, so it is resolved here.
			string target = RelativeToAbsolute( LastPath );

			foreach( string thing in toBeCopied )
			{
				// A folder (ending in a slash) or a file keeps its own name at the target.
				DirectoryInfo di = new DirectoryInfo( thing );
				// For ".../ProjectTemplate/build/", di.Name is "build", so the copy lands in
				// target/build.
				string thisTarget = CopyUtils.CombinePaths( target, di.Name );

				// A failed item shows a message and the loop goes on with the rest.
				try
				{
					TemplateCopy copier = new TemplateCopy();
					copier.Fcd += new TemplateCopy.FileCopyDelegate( this.FileCopyState );
					copier.Copy( thing, thisTarget, null );
				}
				catch
				{
					MessageBox.Show( "Unable to copy all of: " + thing + " into new project folder at: " + thisTarget );
				}
			}

			// Runs after copying because the batch file comes from the copied build folder.
			ModifyExcelConverter( target );

			_applyFinished = true;
		}

		private void ModifyExcelConverter( string target )
		{
			string exelib = Path.Combine( HdkRoot, "bin\\ExcelLocalisation.exe" );
			string excel_to_master = Path.Combine( target, "build\\Localisation\\excel_to_master.bat" );
			// If the batch file is absent, nothing is changed.
			if( File.Exists( excel_to_master ) )
			{
				// Resets the attributes (such as read-only) so the file can be rewritten.
				File.SetAttributes( excel_to_master, FileAttributes.Normal );

				List<string> lines = new List<string>();

				// Every line is read before the writer opens, since opening the writer truncates
				// the same file.
				using( StreamReader reader = new StreamReader( excel_to_master ) )
				{
					string line = null;
					while( ( line = reader.ReadLine() ) != null )
					{
						lines.Add( line );
					}
				}

				using( StreamWriter writer = new StreamWriter( excel_to_master ) )
				{
					bool putNextLine = false;

					foreach( string line in lines )
					{
						// Each line that follows a [FIND_ME] line is replaced by "exelib %INPUT%",
						// while the marker itself is kept; putNextLine is set from the original
						// line, so with two markers in a row the second marker and the line after
						// it are both replaced.
						if( putNextLine )
							writer.WriteLine( string.Format( "{0} %INPUT%", exelib ) );
						else
							writer.WriteLine( line );

						putNextLine = false;
						if( Regex.IsMatch( line, ".*\\[FIND_ME\\].*" ) )
							putNextLine = true;
					}
				}
			}
		}
	}
}
