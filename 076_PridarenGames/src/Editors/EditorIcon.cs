/*
 * Holds the resource names of the editor's PNG images as string constants, each formed from the
 * shared ResourcePath prefix and a file name. Because they are const, their values are compiled
 * into every caller, so renaming a resource file means changing the constant and rebuilding the
 * code that uses it.
 */
namespace Pridaren.Games.Editors
{
	public static class EditorIcon
	{
		/// <summary>
		/// Each value must match its resource name exactly, including case; VertexSnap below, for
		/// example, uses a capitalised file name.
		/// </summary>
		public const string Asset                    = "Pridaren.Games.Editors.Resources.asset.png";
		public const string AssetFolder              = "Pridaren.Games.Editors.Resources.assetFolder.png";
		public const string AssetRef                 = "Pridaren.Games.Editors.Resources.assetRef.png";
		public const string AssetRefOverride         = "Pridaren.Games.Editors.Resources.assetRef_override.png";
		public const string VirtualAssetRef          = "Pridaren.Games.Editors.Resources.assetRef_virtual.png";
		public const string GameObjectFolder         = "Pridaren.Games.Editors.Resources.gameObjectFolder.png";
		public const string GameObject               = "Pridaren.Games.Editors.Resources.gameObject.png";
		public const string Group                    = "Pridaren.Games.Editors.Resources.group.png";
		public const string Locator                  = "Pridaren.Games.Editors.Resources.locator.png";
		/// <summary>
		/// Several constant names differ from their file names: Prefab and PrefabInstance use
		/// cube_molecule and cube_molecule_new, and EditLinear below uses insertpoint.
		/// </summary>
		public const string Prefab                   = "Pridaren.Games.Editors.Resources.cube_molecule.png";
		public const string PrefabInstance           = "Pridaren.Games.Editors.Resources.cube_molecule_new.png";
		public const string PrefabFolder             = "Pridaren.Games.Editors.Resources.prefabFolder.png";
		public const string Ref                      = "Pridaren.Games.Editors.Resources.ref.png";	
		public const string FolderRef                = "Pridaren.Games.Editors.Resources.folderRef.png";	
		public const string Layer                    = "Pridaren.Games.Editors.Resources.layer.png";
		public const string Document				 = "Pridaren.Games.Editors.Resources.document.png";
		public const string Documents				 = "Pridaren.Games.Editors.Resources.documents.png";
		public const string Cubes					 = "Pridaren.Games.Editors.Resources.cubes.png";
		public const string Factory                  = "Pridaren.Games.Editors.Resources.factory.png";
		public const string Package                  = "Pridaren.Games.Editors.Resources.package.png";
		public const string Instancer                = "Pridaren.Games.Editors.Resources.instancer.png";
		public const string Linear                   = "Pridaren.Games.Editors.Resources.linear.png";
		public const string Polyline                 = "Pridaren.Games.Editors.Resources.polyline.png";
		public const string EditLinear               = "Pridaren.Games.Editors.Resources.insertpoint.png";
		public const string EditTangent              = "Pridaren.Games.Editors.Resources.edittangent.png";
		public const string Behavior                 = "Pridaren.Games.Editors.Resources.behavior.png";
		public const string PngAssetFolder           = "Pridaren.Games.Editors.Resources.pngassetFolder.png";
		public const string Translate                = "Pridaren.Games.Editors.Resources.translate.png";
		public const string Rotate                   = "Pridaren.Games.Editors.Resources.rotate.png";
		public const string Scale                    = "Pridaren.Games.Editors.Resources.scale.png";
		/// <summary>
		/// TranslatePivot maps to xlatepivot.png and CustomManipulator to custom.png, so search by
		/// value, not by constant name, when locating the image files.
		/// </summary>
		public const string TranslatePivot			 = "Pridaren.Games.Editors.Resources.xlatepivot.png";
		public const string CustomManipulator        = "Pridaren.Games.Editors.Resources.custom.png";
		public const string Grid                     = "Pridaren.Games.Editors.Resources.grid.png";
		public const string VertexSnap				 = "Pridaren.Games.Editors.Resources.VertexSnap.png";
		/// <summary>
		/// The four view-layout icons use short file names: sview, quadview, hview and vview.
		/// </summary>
		public const string SingleView               = "Pridaren.Games.Editors.Resources.sview.png";
		public const string QuadView                 = "Pridaren.Games.Editors.Resources.quadview.png";
		public const string HorizSplitView           = "Pridaren.Games.Editors.Resources.hview.png";
		public const string VertSplitView            = "Pridaren.Games.Editors.Resources.vview.png";
		/// <summary>
		/// Internal copy of the shared prefix, so code inside this assembly can build further names
		/// by appending a file name.
		/// </summary>
		internal const string ResourcePath           = "Pridaren.Games.Editors.Resources.";
	}
}
