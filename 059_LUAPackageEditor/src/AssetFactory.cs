using System;
using System.Xml.Serialization;

namespace LUAPackageEditor
{
	/// <summary>
	/// Static factory to create engine assets on demand. Clients should not
	/// new an asset. By using this factory, clients can get to a valid asset
	/// from the game registry. 
	/// </summary>
	public class AssetFactory
	{
		public static Asset CreateFromFile( string fileName )
		{
			// The type comes from the file name. If the registry returns a type that is not an
			// Asset, the cast throws InvalidCastException.
			Type type = RegisteredTypeManager.Instance.GetAssetType( fileName  );
			 return  (Asset) Activator.CreateInstance( type );
		}

		public static Asset CreateFromExtension( string fileTypeExtension )
		{
			Type type = RegisteredTypeManager.Instance.GetAssetTypeFromExtension( fileTypeExtension );
			return  (Asset) Activator.CreateInstance( type );
		}
	}
}
