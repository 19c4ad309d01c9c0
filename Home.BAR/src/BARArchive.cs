using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;

namespace Home.BAR
{
	/// <summary>
	/// A BAR archive: files named only by the hash of their path (see HashedFileName), each stored
	/// with its own compression. The names live in a text .map beside the archive, one
	/// "HASH path" line per entry.
	///
	/// Layout, little endian: "BAR1", int32 entry count, then one 24 byte row per entry (hash, file
	/// type, compression, size, stored size, offset of the stored bytes from the file's start) in
	/// ascending unsigned hash order, then the stored bytes of each entry in the same order.
	/// </summary>
	public class BARArchive
	{
		public delegate void BARMessageDelegate(object sender, BARMessageEventArgs args);

		public event BARMessageDelegate OnMessage;
		public event EventHandler<BARLoadHeaderEventArgs> OnLoadHeader;
		public event EventHandler<BARLoadProgressEventArgs> OnLoadProgress;
		public event EventHandler<BAREventArgs> OnLoadComplete;

		private const string Magic = "BAR1";
		private const int RowSize = 24;

		private readonly string m_RootDir;
		private readonly TableOfContents m_TOC = new TableOfContents();
		private readonly List<string> m_Pending = new List<string>();
		private int m_UpdateDepth;

		/// <param name="fileName">The archive's file; nothing is read before Load.</param>
		/// <param name="rootDir">Added files are named by their path relative to this folder.</param>
		public BARArchive(string fileName, string rootDir)
		{
			FileName = fileName;
			m_RootDir = rootDir ?? string.Empty;
		}

		/// <summary>A new archive with no file name yet.</summary>
		public static BARArchive CreateEmpty(string rootDir)
		{
			return new BARArchive(string.Empty, rootDir);
		}

		public string FileName { get; set; }

		public bool Dirty { get; private set; }

		public TableOfContents TableOfContents
		{
			get { return m_TOC; }
		}

		public static string MapFileName(string archiveFileName)
		{
			return Path.ChangeExtension(archiveFileName, ".map");
		}

		#region Loading

		/// <summary>Reads the archive, then the names from the .map beside it, if there is one.</summary>
		public void Load()
		{
			m_TOC.Clear();
			using (var reader = new BinaryReader(File.OpenRead(FileName)))
			{
				if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != Magic)
					throw new InvalidDataException(FileName + " is not a BAR archive");
				int count = reader.ReadInt32();
				var OnHeader = OnLoadHeader;
				if (OnHeader != null)
					OnHeader(this, new BARLoadHeaderEventArgs(FileName, count));

				var offsets = new int[count];
				var stored = new int[count];
				var entries = new TOCEntry[count];
				for (int i = 0; i < count; i++)
				{
					var entry = new TOCEntry { FileName = reader.ReadInt32(), Path = string.Empty };
					entry.FileType = (FileType)reader.ReadInt32();
					entry.Compression = (CompressionMethod)reader.ReadInt32();
					entry.Size = reader.ReadInt32();
					stored[i] = reader.ReadInt32();
					offsets[i] = reader.ReadInt32();
					entries[i] = entry;
				}
				for (int i = 0; i < count; i++)
				{
					reader.BaseStream.Position = offsets[i];
					entries[i].Data = reader.ReadBytes(stored[i]);
					m_TOC.Set(entries[i]);
					var OnProgress = OnLoadProgress;
					if (OnProgress != null)
						OnProgress(this, new BARLoadProgressEventArgs(FileName, string.Format("Loaded {0} ({1}/{2})", entries[i].FileName, i + 1, count)));
				}
			}
			if (File.Exists(MapFileName(FileName)))
				LoadMap(MapFileName(FileName));
			Dirty = false;
			var OnComplete = OnLoadComplete;
			if (OnComplete != null)
				OnComplete(this, new BAREventArgs(FileName));
		}

		/// <summary>Load on a worker thread; the events arrive on that thread. A failed load ends
		/// with one OnLoadProgress carrying the error's message.</summary>
		public void LoadAsync()
		{
			var thread = new Thread(() =>
			{
				try { Load(); }
				catch (Exception e)
				{
					var OnProgress = OnLoadProgress;
					if (OnProgress != null)
						OnProgress(this, new BARLoadProgressEventArgs(FileName, e.Message));
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>Names the entries from a map's "HASH path" lines; lines for absent hashes are skipped.</summary>
		public void LoadMap(string mapFile)
		{
			foreach (string line in File.ReadAllLines(mapFile))
			{
				int space = line.IndexOf(' ');
				if (space < 0)
					continue;
				TOCEntry entry = m_TOC[int.Parse(line.Substring(0, space), System.Globalization.NumberStyles.HexNumber)];
				if (entry != null)
					entry.Path = line.Substring(space + 1);
			}
		}

		#endregion

		#region Changing

		/// <summary>Starts a batch: AddFile only queues until the matching EndUpdate.</summary>
		public void BeginUpdate()
		{
			m_UpdateDepth++;
		}

		public void AddFile(string fileName)
		{
			if (m_UpdateDepth == 0)
				throw new InvalidOperationException("AddFile must be called between BeginUpdate and EndUpdate");
			m_Pending.Add(fileName);
		}

		/// <summary>Ends a batch; the outermost EndUpdate reads and compresses the queued files.</summary>
		public void EndUpdate()
		{
			if (m_UpdateDepth == 0 || --m_UpdateDepth > 0)
				return;
			foreach (string fileName in m_Pending)
			{
				string path = RelativePath(fileName);
				byte[] data = File.ReadAllBytes(fileName);
				var entry = new TOCEntry { FileName = HashedFileName.FromPath(path), Path = path, Size = data.Length };
				entry.FileType = FileTypeAnalyser.Instance.Analyse(data);
				Store(entry, data, CompressionMethod.Deflate);
				m_TOC.Set(entry);
				Message(string.Format("Added {0} as {1}", path, entry.FileName));
			}
			m_Pending.Clear();
			Dirty = true;
		}

		public void DeleteFile(HashedFileName name)
		{
			if (m_TOC.Remove(name))
				Dirty = true;
		}

		public void Recompress(HashedFileName name, CompressionMethod method)
		{
			TOCEntry entry = Find(name);
			Store(entry, GetFileData(name), method);
			Dirty = true;
		}

		private string RelativePath(string fileName)
		{
			string full = Path.GetFullPath(fileName);
			string root = m_RootDir.Length == 0 ? string.Empty : Path.GetFullPath(m_RootDir).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
			// A file outside the root keeps only its name.
			string relative = root.Length > 0 && full.StartsWith(root, StringComparison.OrdinalIgnoreCase)
				? full.Substring(root.Length)
				: Path.GetFileName(full);
			return relative.Replace('\\', '/');
		}

		private static void Store(TOCEntry entry, byte[] data, CompressionMethod method)
		{
			entry.Compression = method;
			if (method == CompressionMethod.Expanded)
			{
				entry.Data = data;
				return;
			}
			using (var output = new MemoryStream())
			{
				using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
					deflate.Write(data, 0, data.Length);
				entry.Data = output.ToArray();
			}
		}

		#endregion

		#region Reading entries

		/// <summary>The entry's bytes as they were added.</summary>
		public byte[] GetFileData(HashedFileName name)
		{
			TOCEntry entry = Find(name);
			if (entry.Compression == CompressionMethod.Expanded)
				return entry.Data;
			var data = new byte[entry.Size];
			using (var deflate = new DeflateStream(new MemoryStream(entry.Data), CompressionMode.Decompress))
			{
				int read = 0, n;
				while (read < data.Length && (n = deflate.Read(data, read, data.Length - read)) > 0)
					read += n;
				if (read != data.Length)
					throw new InvalidDataException(string.Format("Entry {0} is short: {1} of {2} bytes", name, read, data.Length));
			}
			return data;
		}

		/// <summary>Writes the entry under dir by its path, or as HASH plus its type's extension when it has no name.</summary>
		public void ExtractToFile(HashedFileName name, string dir)
		{
			TOCEntry entry = Find(name);
			string relative = entry.Path != string.Empty
				? entry.Path
				: entry.FileName + FileTypeAnalyser.Instance.GetRegisteredExtension(entry.FileType);
			string target = Path.Combine(dir, relative.Replace('/', Path.DirectorySeparatorChar));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.WriteAllBytes(target, GetFileData(name));
		}

		public void ExtractAll(string dir)
		{
			foreach (TOCEntry entry in m_TOC)
				ExtractToFile(entry.FileName, dir);
		}

		private TOCEntry Find(HashedFileName name)
		{
			TOCEntry entry = m_TOC[name];
			if (entry == null)
				throw new KeyNotFoundException(string.Format("No entry {0} in {1}", name, FileName));
			return entry;
		}

		#endregion

		#region Saving

		public void SaveAs(string fileName)
		{
			FileName = fileName;
			Save();
		}

		/// <summary>Writes the archive and its .map.</summary>
		public void Save()
		{
			int offset = 8 + RowSize * m_TOC.Count;
			using (var writer = new BinaryWriter(File.Create(FileName)))
			{
				writer.Write(Encoding.ASCII.GetBytes(Magic));
				writer.Write(m_TOC.Count);
				foreach (TOCEntry entry in m_TOC)
				{
					writer.Write(entry.FileName.Value);
					writer.Write((int)entry.FileType);
					writer.Write((int)entry.Compression);
					writer.Write(entry.Size);
					writer.Write(entry.CompressedSize);
					writer.Write(offset);
					offset += entry.CompressedSize;
				}
				foreach (TOCEntry entry in m_TOC)
					writer.Write(entry.Data);
			}
			using (var map = new StreamWriter(MapFileName(FileName)))
			{
				foreach (TOCEntry entry in m_TOC)
				{
					if (entry.Path != string.Empty)
						map.WriteLine("{0} {1}", entry.FileName, entry.Path);
				}
			}
			Dirty = false;
			Message(string.Format("Saved {0} ({1} files)", FileName, m_TOC.Count));
		}

		#endregion

		private void Message(string text)
		{
			var handler = OnMessage;
			if (handler != null)
				handler(this, new BARMessageEventArgs(FileName, text));
		}
	}
}
