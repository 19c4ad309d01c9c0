using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Home.BAR
{
	/// <summary>How one entry's data is stored in the archive.</summary>
	public enum CompressionMethod
	{
		/// <summary>Stored as it is.</summary>
		Expanded = 0,
		/// <summary>Raw deflate stream.</summary>
		Deflate = 1
	}

	/// <summary>
	/// The 32 bit hash that names an entry. The archive keeps no names: the hash is taken from the
	/// path relative to the archive root, lower case with '/' separators (FNV-1a over its UTF-8 bytes).
	/// </summary>
	public struct HashedFileName
	{
		private readonly int m_Value;

		public HashedFileName(int value)
		{
			m_Value = value;
		}

		public int Value
		{
			get { return m_Value; }
		}

		public static implicit operator HashedFileName(int value)
		{
			return new HashedFileName(value);
		}

		public static string Normalise(string relativePath)
		{
			return relativePath.Replace('\\', '/').TrimStart('/').ToLowerInvariant();
		}

		public static HashedFileName FromPath(string relativePath)
		{
			uint hash = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(Normalise(relativePath)))
			{
				hash = (hash ^ b) * 16777619;
			}
			return new HashedFileName((int)hash);
		}

		public override string ToString()
		{
			return m_Value.ToString("X8");
		}
	}

	/// <summary>One row of the table of contents; Data holds the bytes as stored (compressed or not).</summary>
	public class TOCEntry
	{
		public HashedFileName FileName { get; internal set; }

		/// <summary>The relative path, or string.Empty while no map has named the entry.</summary>
		public string Path { get; internal set; }

		public FileType FileType { get; internal set; }

		public int Size { get; internal set; }

		public CompressionMethod Compression { get; internal set; }

		public int CompressedSize
		{
			get { return Data.Length; }
		}

		internal byte[] Data { get; set; }
	}

	/// <summary>The archive's entries, kept in the order of their hash as an unsigned number.</summary>
	public class TableOfContents : IEnumerable<TOCEntry>
	{
		private readonly SortedDictionary<uint, TOCEntry> m_Entries = new SortedDictionary<uint, TOCEntry>();

		public int Count
		{
			get { return m_Entries.Count; }
		}

		/// <summary>The entry with this hash, or null.</summary>
		public TOCEntry this[HashedFileName name]
		{
			get
			{
				TOCEntry entry;
				m_Entries.TryGetValue((uint)name.Value, out entry);
				return entry;
			}
		}

		internal void Set(TOCEntry entry)
		{
			m_Entries[(uint)entry.FileName.Value] = entry;
		}

		internal bool Remove(HashedFileName name)
		{
			return m_Entries.Remove((uint)name.Value);
		}

		internal void Clear()
		{
			m_Entries.Clear();
		}

		public IEnumerator<TOCEntry> GetEnumerator()
		{
			return m_Entries.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
