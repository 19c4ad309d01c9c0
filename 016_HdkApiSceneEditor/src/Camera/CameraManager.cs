/*
 * Exposes the scene editor's navigation camera through a static property. The static constructor
 * looks up the DesignView and ShowCommands plugins and wraps the camera of the active 3D canvas in
 * a single SceneCamera, which every later read returns.
 */
using Pridaren.Graphics.OpenGL;

using Home.Editors;
using Home.Scripting.Attributes;

using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;

using LevelEditorApplication = SceneEditor.LevelEditorApplication;

namespace HdkApi.SceneEditor.Camera
{
    [HdkClassDoc("CameraManager", "The CameraManager has access to Camera objects from the SceneEditor. Currently it provides access to the perspective camera that is used to navigate in the scene editor.")]
    [HDKLibrary("Camera")]
    [HdkExample("Examples/camera_example.py")]
    [HdkTest("Tests/Camera_test.py")]
    [HdkVersion("1.55")]
    [HdkAuthor("camera_author@studio.example")]
    [HdkSeeAlso(typeof(Camera), typeof(SceneCamera))]
    [HdkAccess(HdkAccessType.External)]
    public static class CameraManager
    {
        private static SceneCamera s_sceneCamera;

        /// <summary>
        /// Runs once, on first use of the class, so the plugins and an active CanvasControl3D must
        /// exist by then; an exception here surfaces as a type initialization failure.
        /// </summary>
        static CameraManager()
        {
            DesignView designView = LevelEditorApplication.Plugins.GetPlugin<DesignView>();
            ShowCommands showCommands = LevelEditorApplication.Plugins.GetPlugin<ShowCommands>();       

            s_sceneCamera = new SceneCamera(((CanvasControl3D)designView.ActiveControl).Camera, showCommands);            
        }

        [HdkPropertyDoc("SceneCamera", "The scene editor camera")]
        [HdkAccess(HdkAccessType.External)]
        [HdkVersion("1.55")]
        public static SceneCamera SceneCamera
        {
            get { return s_sceneCamera; }
        }
    }
}
