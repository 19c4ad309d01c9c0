using System;
using System.Collections.Generic;
using System.IO;

namespace LUAPackageEditor
{
	/// <summary>
	/// Registry of the asset types a package can hold, and the file extensions that map to each.
	/// </summary>
	public class RegisteredTypeManager
	{
		private static RegisteredTypeManager m_Instance = new RegisteredTypeManager();
		private List<Type> m_Types = new List<Type>();
		private Dictionary<string, Type> m_TypesByExtension = new Dictionary<string, Type>();

		private RegisteredTypeManager()
		{
			Register(typeof(TextureAsset), "jpg", "png", "dds", "tga", "bmp");
			Register(typeof(SoundStreamAsset), "wav", "mp3", "ogg");
			Register(typeof(SoundBankAsset), "bnk");
			Register(typeof(AnimationAsset), "anim");
			Register(typeof(ModelAsset), "mdl");
		}

		public static RegisteredTypeManager Instance
		{
			get { return m_Instance; }
		}

		private void Register(Type type, params string[] extensions)
		{
			m_Types.Add(type);
			foreach (string extension in extensions)
			{
				m_TypesByExtension[extension] = type;
			}
		}

		public Type[] GetTypes()
		{
			return m_Types.ToArray();
		}

		public Type GetAssetType(string fileName)
		{
			return GetAssetTypeFromExtension(Path.GetExtension(fileName));
		}

		/// <summary>
		/// The extension may come with or without its dot, in any case. An unknown one throws.
		/// </summary>
		public Type GetAssetTypeFromExtension(string extension)
		{
			string key = extension.TrimStart('.').ToLowerInvariant();
			if (!m_TypesByExtension.ContainsKey(key))
			{
				throw new ArgumentException("No asset type is registered for '" + extension + "' files.");
			}
			return m_TypesByExtension[key];
		}
	}
}
