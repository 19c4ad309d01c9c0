/*
 * Hands a file's bytes to SharpZipLib as a zip entry source, opening a new read-only stream each
 * time GetSource is called.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class FileDataSource : IStaticDataSource
{
	public FileDataSource(string fileName)
	{
		this.fileName = fileName; 
	}

	  #region IStaticDataSource Members

	public Stream GetSource()
	{
		return new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read);
	}

	#endregion

	/// <summary>
	/// Only the path is kept, so the file must still exist when the zip reads it.
	/// </summary>
	private string fileName;
}
