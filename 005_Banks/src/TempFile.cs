/*
 * Reserves an unused file name in the system temp folder, creates the file only when its stream is
 * first requested, and on disposal or finalization closes that stream and deletes the file.
 */
using System;
using System.IO;

namespace Banks
{
	public class TempFile: IDisposable
	{
		private string m_filename;
		private FileStream m_stream;

		public TempFile()
			: this(null)
		{ }

		public TempFile(string extension)
		{
			string tempPath = Path.GetTempPath();
			// Seconds elapsed since a fixed moment seed the numeric suffix.
			int count = (int)(DateTime.Now - new DateTime(1973, 10, 22)).TotalSeconds;
			string tempFile;
			do
			{
				tempFile = "tmp" + count.ToString();
				if (extension != null)
					tempFile += extension;
				m_filename = Path.Combine(tempPath, tempFile);
				// The suffix goes up until no existing file has the name.
				count++;
			}
			while (File.Exists(m_filename));
		}

		~TempFile()
		{
			this.Dispose();
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (m_filename != null)
			{
				try
				{
					if (m_stream != null)
					{
						m_stream.Close();
						m_stream = null;
					}
					File.Delete(m_filename);
					m_filename = null;
					// This is reached only if the delete succeeded, so after a failed delete the
					// finalizer tries again.
					GC.SuppressFinalize(this);
				}
				catch
				{ }
			}
		}

		#endregion

		public string FileName
		{
			get { return m_filename; }
		}

		public FileStream FileStream
		{
			get
			{
				if (m_stream == null)
					m_stream = File.Create(m_filename);
				return m_stream;
			}
		}
	}
}
