/*
 * Adds zoom-to-selection to the base camera wrapper. It holds the ShowCommands plugin and passes a
 * fixed zoom limit to its FitSelection call.
 */
using Home.Scripting.Attributes;

using Pridaren.Games.Viewers;

namespace HdkApi.SceneEditor.Camera
{
    [HdkClassDoc("SceneCamera", "The SceneCamera class represents the perspective camera that is used to navigate the scene in the editor. You may use this class to retrieve position and look at point data.")]
    [HDKLibrary("Camera")]
    [HdkExample("Examples/camera_example.py")]
    [HdkTest("Tests/Camera_test.py")]
    [HdkAuthor("camera_author@studio.example")]
    [HdkSeeAlso(typeof(Camera), typeof(CameraManager))]
    [HdkAccess(HdkAccessType.External)]
    public class SceneCamera : Camera
    {
        private ShowCommands m_showCommands;

        internal SceneCamera(Pridaren.Graphics.Camera camera, ShowCommands commands)
            : base(camera)
        {
            m_showCommands = commands;
        }

        [HdkVersion("1.55")]
        [HdkMethodDoc("ZoomToSelection", "Zooms the editor camera to the current selection in the Scene Editor")]
        [HdkAccess(HdkAccessType.External)]
        [HdkAuthor("camera_author@studio.example")]
        public void ZoomToSelection()
        {
            // Does nothing when no ShowCommands plugin was supplied at construction.
            if (m_showCommands != null)
                m_showCommands.FitSelection(m_zoomLimit);
        }

        /// <summary>
        /// Zoom limit shared by every SceneCamera and passed unchanged to FitSelection.
        /// </summary>
        private static int m_zoomLimit = 300;
    }
}
