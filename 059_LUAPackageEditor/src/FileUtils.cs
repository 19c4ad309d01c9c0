using System;
using System.IO;
using System.Windows.Forms;

namespace LUAPackageEditor
{
	public class FileUtils
	{
		public static void EnsureWriteable( string fileName )
		{
			// Throws if the file does not exist. Only the ReadOnly bit is cleared, and all other
			// attributes are kept.
			FileAttributes attrs = File.GetAttributes(fileName);

			if ( (attrs & FileAttributes.ReadOnly) != 0 )
			{
				attrs &= ~FileAttributes.ReadOnly;
				File.SetAttributes( fileName, attrs );
			}
		}

		/// <summary>
		/// Process-wide, so every Header's LUABootFile is relativized against this one root.
		/// </summary>
		private static string m_PackageRoot = "";
		public static string PackageRoot
		{
			get { return m_PackageRoot; }
			set { m_PackageRoot = value; }
		}


		public static string AbsoluteToRelative( string FilePath )
		{
			return GetRelativePath( m_PackageRoot, FilePath ).Replace("/","\\");
		}

		internal static string GetRelativePath( string rootPath, string filePath )
		{
			// Return the full file path if it's a rooted (absolute) path
			if ( System.IO.Path.IsPathRooted( filePath )==false)
			{
				return filePath;
			}
			else
			{
				// A rooted path under rootPath is made relative to it; any other rooted path is
				// returned whole. For example, root "C:\\pkg" and
				// "C:\\pkg\\run.lua" give "run.lua". With an empty root, only the leading
				// backslashes are trimmed.
				if ( !filePath.StartsWith( rootPath, StringComparison.OrdinalIgnoreCase ) )
					return filePath;
				if ( rootPath.Length > 0 && filePath.Length > rootPath.Length
					&& rootPath[rootPath.Length - 1] != '\\' && rootPath[rootPath.Length - 1] != '/'
					&& filePath[rootPath.Length] != '\\' && filePath[rootPath.Length] != '/' )
					return filePath;
				string tempPath = filePath.Substring( rootPath.Length );
				return tempPath.TrimStart('\\');
			}
		}
	}
}
