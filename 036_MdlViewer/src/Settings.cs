/*
 * Global static state shared across the viewer: the loaded model, skeleton, physics and texture
 * manager, camera and lighting options, model statistics, render overrides and the GL view. Every
 * field is visible to any caller, and TextureManager.PathnameFromFilename reads m_curPathname and
 * TexFolderBase from here.
 */
using Home.Model.Load;
using MdlViewer;
using System.Drawing;

public class Settings
{
    public static bool doSkinning = false;

    public static ModelData m_modelData;
    public static MdlViewer.SkeletonData m_skeletonData;
    public static MdlViewer.ParticlePhysics m_particlePhysics;
    public static MdlViewer.TextureManager m_textureManager;

    public static float CameraFov = 60.0f;
    public static bool lighting = true;
    public static bool wireframe = false;
    public static Color backgroundColour = Color.FromArgb (212, 238, 251);
    public static Color ambientColour = Color.FromArgb (46, 46, 50);
    public static Color lightColour = Color.FromArgb (255, 253, 230);
    /// <summary>
    /// Empty by default, so texture filenames pass through unchanged until a folder is set.
    /// </summary>
    public static string TexFolderBase = "";

    public static string m_curPathname;
    public static long fileSize;
    public static string modelVersion;
    public static int numMeshes;
    public static int numMaterials;
    public static int numTriangles;
    public static int numVertices;

    // Render overrides.
    public static bool overrideColour;
    public static bool overrideNormal;
    public static bool overrideSpecular;

    public static int uvSet;

    public static MdlViewer.GLView glView;
}
