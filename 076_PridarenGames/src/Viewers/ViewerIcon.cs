/*
 * Holds resource names for the viewer's PNG images as string constants under their own viewer
 * prefix, separate from the editor icons.
 */
namespace Pridaren.Games.Viewers
{
	public static class ViewerIcon
	{
		public const string Arcball = "Pridaren.Games.Viewers.Resources.arcball.png";
		public const string Maya = "Pridaren.Games.Viewers.Resources.maya.png";
		public const string Fly = "Pridaren.Games.Viewers.Resources.fly.png";
		public const string Walk = "Pridaren.Games.Viewers.Resources.walk.png";
		public const string Hide = "Pridaren.Games.Viewers.Resources.hide.png";
		public const string ShowAll = "Pridaren.Games.Viewers.Resources.showall.png";
		public const string Isolate = "Pridaren.Games.Viewers.Resources.isolate.png";
		public const string Smooth = "Pridaren.Games.Viewers.Resources.smooth.png";
		public const string Wireframe = "Pridaren.Games.Viewers.Resources.wireframe.png";
		public const string Outlined = "Pridaren.Games.Viewers.Resources.outlined.png";
		public const string Textured = "Pridaren.Games.Viewers.Resources.textured.png";
		public const string Light = "Pridaren.Games.Viewers.Resources.light.png";
		public const string Backface = "Pridaren.Games.Viewers.Resources.backface.png";
		/// <summary>
		/// Internal prefix for building further viewer resource names within this assembly; like
		/// every constant here, its value is compiled into callers.
		/// </summary>
		internal const string ResourcePath = "Pridaren.Games.Viewers.Resources.";
	}

}
