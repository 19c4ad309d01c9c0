/*
 * Tells an entry's FileType from its leading bytes and maps each type to the extension used when
 * an unnamed entry is extracted; one shared instance serves BARArchive's adds and extracts.
 */
using System.Collections.Generic;

namespace Home.BAR
{
	/// <summary>What an entry holds, told from its first bytes (the archive keeps no names).</summary>
	public enum FileType
	{
		Unknown = 0,
		Xml = 1,
		DDS = 2,
		PNG = 3,
		JPEG = 4
	}

	public class FileTypeAnalyser
	{
		private static readonly FileTypeAnalyser ms_Instance = new FileTypeAnalyser();

		private readonly Dictionary<FileType, string> m_Extensions = new Dictionary<FileType, string>
		{
			{ FileType.Unknown, ".bin" },
			{ FileType.Xml, ".xml" },
			{ FileType.DDS, ".dds" },
			{ FileType.PNG, ".png" },
			{ FileType.JPEG, ".jpg" },
		};

		public static FileTypeAnalyser Instance
		{
			get { return ms_Instance; }
		}

		public string GetRegisteredExtension(FileType type)
		{
			// Every FileType value has an extension, so only a value outside the enum, such as one
			// cast from an archive row on load, throws KeyNotFoundException.
			return m_Extensions[type];
		}

		/// <summary>
		/// Checks run in order and the first match wins; data shorter than a signature never
		/// matches it, so empty data gives Unknown.
		/// </summary>
		public FileType Analyse(byte[] data)
		{
			if (StartsWith(data, 0x44, 0x44, 0x53, 0x20))
				return FileType.DDS;
			if (StartsWith(data, 0x89, 0x50, 0x4E, 0x47))
				return FileType.PNG;
			if (StartsWith(data, 0xFF, 0xD8))
				return FileType.JPEG;
			// XML may start with a UTF-8 byte order mark.
			if (StartsWith(data, 0x3C) || StartsWith(data, 0xEF, 0xBB, 0xBF, 0x3C))
				return FileType.Xml;
			return FileType.Unknown;
		}

		private static bool StartsWith(byte[] data, params byte[] magic)
		{
			if (data.Length < magic.Length)
				return false;
			for (int i = 0; i < magic.Length; i++)
			{
				if (data[i] != magic[i])
					return false;
			}
			return true;
		}
	}
}
