/*
 * Holds the loaded model's statistics and the viewer's display settings, grouped by Category for
 * property display. Info properties are read-only views over public fields that RefreshContent
 * writes directly, which does not by itself trigger a redraw. Each view-setting setter stores the
 * value and then calls glView.InvalidateView, so the next paint applies it.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MdlViewer
{
	public class SceneInfo
	{
		/// <summary>
		/// Refilled on every load from the file size and counts the view leaves in Settings.
		/// </summary>
		public int dataSize;
		public int numTriangles;
		public int numVertices;
		public int numMeshes;
		public int numMaterials;

		/// <summary>
		/// Starts true, matching lighting being enabled when the GL context is set up.
		/// </summary>
		public bool lighting = true;
		public bool wireframe;
		public Material.Textures textureDisplay;
		public int uvSet;
		/// <summary>
		/// Defaults to an empty Color whose channels are all 0, which clears to black with alpha
		/// forced to 1.
		/// </summary>
		public Color backgroundColour;

		// Information
		[Category("Info")]
		public int DataSize { get { return dataSize; } }
		[Category("Info")]
		public int NumTriangles	{ get { return numTriangles; } }
		[Category("Info")]
		public int NumVertices { get { return numVertices; } }
		[Category("Info")]
		public int NumMeshes { get { return numMeshes; } }
		[Category("Info")]
		public int NumMaterials { get { return numMaterials; } }

		// View settings
		[Category("View Settings")]
		public bool Lighting { get { return lighting; } set { lighting = value; Program.m_mainForm.glView.InvalidateView(); } }
		[Category("View Settings")]
		public bool Wireframe { get { return wireframe; } set { wireframe = value; Program.m_mainForm.glView.InvalidateView(); } }
		[Category("View Settings")]
		public Material.Textures TextureDisplay { get { return textureDisplay; } set { textureDisplay = value; Program.m_mainForm.glView.InvalidateView(); } }
		[Category("View Settings")]
		public int UvSet { get { return uvSet; } set { uvSet = value; Program.m_mainForm.glView.InvalidateView(); } }
		[Category("View Settings")]
		public Color BackgroundColour { get { return backgroundColour; } set { backgroundColour = value; Program.m_mainForm.glView.InvalidateView(); } }
	}
}
