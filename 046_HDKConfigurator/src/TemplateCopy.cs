using System;
using System.IO;
using Home.Core;
using Home.Core.FileUtils;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace HDKConfigurator
{
	/// <summary>
	/// Provides an interface to make copying directories of files easier
	/// Any extra copy processing beyond an exact dupe of a directory 
	/// tree (except for excluded files) should be done elsewhere.
	/// </summary>
	public class TemplateCopy
	{
		public delegate void FileCopyDelegate( FileInfo fi );

		private FileCopyDelegate	_fileCopyCallback;
		public FileCopyDelegate Fcd 
		{
			get { return _fileCopyCallback; }
			set { _fileCopyCallback = value; } 
		}

		private event FileCopyDelegate _fcd
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			add { _fileCopyCallback += value; }
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			remove { _fileCopyCallback -= value; }
		}

		private FileEnumeration.ProcessFile			_cpyFile;
		private FileEnumeration.ProcessDirectory	_cpyDir;

		private Wildcard						_fileWild;
		private List<Wildcard>					_exclude		= new List<Wildcard>();
		
		/// <summary>
		/// The source dir - set by the user.
		/// May be relative to the dll location, or may be a full path
		/// </summary>
		private string							_source;
		
		/// <summary>
		/// The target location - set by the user.
		/// May be relative to the dll location or may be a full path
		/// </summary>
		private string							_dest;

		/// <summary>
		/// Initializes the template copy
		/// </summary>
		public TemplateCopy()
		{
			_cpyFile = new FileEnumeration.ProcessFile( CopyFile );
			_cpyDir = new FileEnumeration.ProcessDirectory( EnforceSubdirs );
		}

		/// <summary>
		/// Performs a copy of source to dest.
		/// Any exclusions will not be copied to the destination
		/// </summary>
		/// <param name="source">The source directory</param>
		/// <param name="dest">The copy target destination</param>
		/// <param name="exclude">A list of exlusions, also may contain wildcards.</param>
		public void Copy( string source, string dest, string[] exclude )
		{
			// we have to jump through these hoops since FileEnumerator
			// takes a Regex and so we get a mis-match when doing just name
			// stuff
			_exclude.Clear();
			// A null exclusion list means nothing is excluded; the list is cleared first so
			// exclusions never carry over between calls.
			if (exclude != null )
			{
				foreach( string ex in exclude )
				{
					_exclude.Add( new Wildcard( ex ) );
				}
			}

			// The simplified roots are what CalcDest measures relative paths against, so source
			// and walked paths must simplify the same way.
			_dest = PathUtils.Simplify( dest );
			_source = PathUtils.Simplify( source );

			// if the source ends with a forward slash then treat the
			// source as a directory for recursive processing
			if (source.EndsWith( "/" ) || source.EndsWith( "\\" ) )
			{
				_fileWild = new Wildcard( "*" );
				FileEnumeration.WalkDirectory( source, _cpyFile, _cpyDir );
				return;
			}

			// we _could_ just call FileEnumeration non recursive but we would have
			// to convert the Wildcard back to a Regex, this seems simplest:
			_fileWild = new Wildcard( Path.GetFileName( source ) );
			// The target directory is created before any file is copied into it.
			_cpyDir( new DirectoryInfo( Path.GetDirectoryName( source ) ) );
			// Only files in the top folder are listed; the file-name wildcard filters them, so a
			// pattern like "*.txt" copies several files.
			string[] files = Directory.GetFiles( Path.GetDirectoryName( source ) );
			foreach( string file in files )
			{
				CopyFile( new FileInfo( file ));
			}
		}

		/// <summary>
		/// Called by the FileEnumerator class, this function will recursively
		/// (or not) copy files from a source directory to a target directory
		/// The directory specifications are set in the pre-call to FileEnumeration.WalkDirectory
		/// </summary>
		/// <param name="fi">The <see cref="FileInfo"/> for the current file</param>
		/// <returns>boolean - true indicates directory walk should continue</returns>
		private bool CopyFile( FileInfo fi )
		{
			// Name matching uses fi.Name, while exclusions below match against the full path.
			if( _fileWild.IsMatch(fi.Name) )
			{
				foreach( Wildcard exEx in _exclude )
				{
					if (exEx.IsMatch( fi.FullName ))
						return true;
				}

				// Must be set before Copy runs, because it is invoked without a null check and a
				// null callback throws here.
				_fileCopyCallback( fi );
				// Existing target files are overwritten.
				File.Copy( fi.FullName, CalcDest( _source, fi.FullName, _dest ), true );
			}
			return true;
		}

		/// <summary>
		/// Called by the FileEnumerator class, this function will create subdirectories
		/// at the target location prior to file enumeration within that directory
		/// The directory specifications are set in the pre-call to FileEnumeration.WalkDirectory
		/// </summary>
		/// <param name="di">The <see cref="DirectoryInfo"/> for the current directory</param>
		/// <returns>true, so the directory walk continues</returns>
		private bool EnforceSubdirs( DirectoryInfo di )
		{
			string targetpath = CalcDest( _source, di.FullName, _dest );
			if( !Directory.Exists( targetpath ) )
				Directory.CreateDirectory( targetpath );
			return true;
		}

		/// <summary>
		/// Calculates the full path of the target file to be copied to
		/// </summary>
		/// <param name="srcRt">The fullpath of source</param>
		/// <param name="src">The fullpath of the target file to be copied</param>
		/// <param name="dst">The fullpath of the destination directory</param>
		/// <returns>The fullpath that src should be copied to.</returns>
		string CalcDest( string srcRt, string src, string dst )
		{
			// Maps a source path onto the destination, e.g. root "A\", file "A\x\y.txt",
			// destination "B\" gives "B\x\y.txt".
			string relativeDiff = PathUtils.GetRelativeDifference( srcRt, src );
			return CopyUtils.CombinePaths( dst, relativeDiff );
		}
	}
}
