using System;
using System.Windows.Forms;
using HdkApi.Data.Scene;
using System.IO;
using System.ComponentModel;

using Pridaren.Dom.Editors;
using SceneEditor;
using Pridaren.Games.Editors;
using Pridaren.Dom;
using Pridaren.Games;

using Home.Core;
using Home.Editors;
using Home.Scripting.Attributes;

namespace HdkApi.SceneEditor
{
    
    /// <summary>
    /// This class provides access to the Scene Editor
    /// </summary>
    [HdkClassDoc("SceneEditor", "Provides access to core functionality of the Scene Editor, such as getting the currently open scene.")]
    [HdkAccess(HdkAccessType.Public)]
    [HdkAuthor("script_author@example.com")]
    [HdkVersion("1.60")]
    [HdkExample("Examples/scene_editor_example.py")]
    [HdkSeeAlso(typeof(HomeScene))]
    [HDKLibrary("SceneEditor")]
    public static class SceneEditor
    {
        #region Constructors

        static SceneEditor()
        {
            // The type initializer runs once, on first use of any member, so script events are
            // wired only after a script touches this class; scene events raised before that are
            // not forwarded.
            m_sceneFileCommands = LevelEditorApplication.Plugins.GetPlugin<SceneFileCommands>();
            
            // Each editor event is forwarded to the matching script event below, which wraps the
            // document in a HomeScene first.
            m_sceneFileCommands.OnSceneOpened += commandEvents_SceneOpened;
            m_sceneFileCommands.OnSceneSaving += commandEvents_SceneSaving;
            m_sceneFileCommands.OnSceneSaved += commandEvents_SceneSaved;
            m_sceneFileCommands.OnScenePackaging += commandEvents_ScenePackaging;
            m_sceneFileCommands.OnScenePackaged += commandEvents_ScenePackaged;
            m_sceneFileCommands.OnSceneExporting += commandEvents_SceneExporting;
            m_sceneFileCommands.OnSceneExported += commandEvents_SceneExported;
        }
        
        #endregion
        #region Event Handling

        private static void commandEvents_SceneOpened(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            // A sender that is not a SceneDocument gives null here and the event is dropped, so
            // scripts only ever receive scene documents.
            SceneDocument document = sender as SceneDocument;
            // With no script subscribers no HomeScene is built, so an unobserved event costs
            // nothing.
            if (OnOpened != null && document != null)
            {
                // A new HomeScene wrapper is made per event, so two events for the same document
                // hand scripts two distinct wrapper objects.
                HomeScene scene = new HomeScene(document);
                OnOpened(scene);
            }
        }

        private static void commandEvents_SceneSaving(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            SceneDocument document = sender as SceneDocument;
            // Raised before the save, so a handler can still change the scene that gets written.
            if (OnSaving != null && document != null)
            {
                HomeScene scene = new HomeScene(document);
                OnSaving(scene);
            }
        }

        private static void commandEvents_SceneSaved(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            SceneDocument document = sender as SceneDocument;
            if (OnSaved != null && document != null)
            {
                HomeScene scene = new HomeScene(document);
                OnSaved(scene);
            }
        }

        private static void commandEvents_SceneExporting(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            SceneDocument document = sender as SceneDocument;
            // Raised before the export, so changes made here are part of the exported scene.
            if (OnExporting != null && document != null)
            {
                HomeScene scene = new HomeScene(document);
                OnExporting(scene);
            }
        }

        private static void commandEvents_SceneExported(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            SceneDocument document = sender as SceneDocument;
            if (OnExported != null && document != null)
            {
                HomeScene scene = new HomeScene(document);
                OnExported(scene);
            }
        }

        private static void commandEvents_ScenePackaging(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            SceneDocument document = sender as SceneDocument;
            // Raised before packaging; the pair with OnPackaged lets scripts bracket the packaging
            // step.
            if (OnPackaging != null && document != null)
            {
                HomeScene scene = new HomeScene(document);
                OnPackaging(scene);
            }
        }

        private static void commandEvents_ScenePackaged(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            SceneDocument document = sender as SceneDocument;
            if (OnPackaged != null && document != null)
            {
                HomeScene scene = new HomeScene(document);
                OnPackaged(scene);
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Delegate called when a scene is saved, packaged or opened
        /// </summary>
        /// <param name="scene"> The scene which the action is being performed on</param>
        [HdkDelegateDoc("SceneAction", "Delegate called when a scene is saved, packaged or opened")]
        [HdkVersion("1.60")]
        [HdkAccess(HdkAccessType.Public)]
        public delegate void SceneAction([HdkParameterDoc("scene", "The scene which the action is being performed on")] HomeScene scene);


        /// <summary>
        /// Event called when a scene is about to be saved in the Scene Editor
        /// </summary>
        [HdkEventDoc("OnSaving", "Event called when a scene is about to be saved in the Scene Editor")]
        [HdkVersion("1.60")]
        [HdkAccess(HdkAccessType.Public)]
        public static event SceneAction OnSaving;

        /// <summary>
        /// Event called when a scene has been saved in the Scene Editor
        /// </summary>
        [HdkEventDoc("OnSaved", "Event called when a scene has been saved in the Scene Editor")]
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.Public)]
        public static event SceneAction OnSaved;

        /// <summary>
        /// Event called when a scene has been opened in the Scene Editor
        /// </summary>
        [HdkEventDoc("OnOpened", "Event called when a scene has been opened in the Scene Editor")]
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.Public)]
        public static event SceneAction OnOpened;


        /// <summary>
        /// Event called when a scene is about to be exported in the Scene Editor
        /// </summary>
        [HdkEventDoc("OnExporting", "Event called when a scene is about to be exported in the Scene Editor")]
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.Public)]
        public static event SceneAction OnExporting;

        /// <summary>
        /// Event called when a scene has been exported in the Scene Editor
        /// </summary>
        [HdkEventDoc("OnExported", "Event called when a scene has been exported in the Scene Editor")]
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.Public)]
        public static event SceneAction OnExported;

        /// <summary>
        /// Event called when a scene is about to be packaged in the Scene Editor
        /// </summary>
        [HdkEventDoc("OnPackaging", "Event called when a scene is about to be packaged in the Scene Editor")]
        [HdkVersion("1.60")]
        [HdkAccess(HdkAccessType.Public)]
        public static event SceneAction OnPackaging;

        /// <summary>
        /// Event called when a scene has been packaged in the Scene Editor
        /// </summary>
        [HdkEventDoc("OnPackaged", "Event called when a scene has been packaged in the Scene Editor")]
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.Public)]
        public static event SceneAction OnPackaged;

        #endregion
        #region Methods

        /// <summary>
        /// Opens a scene project in the Scene Editor
        /// </summary>
        /// <param name="scprojPath"> The file path of the scene project to open</param>
        [HdkMethodDoc("OpenSceneProject", "Opens a scene project in the Scene Editor")]
        [HdkVersion("1.75")]
        [HdkAccess(HdkAccessType.Public)]
        [HdkAuthor("script_author@example.com")]
        public static void OpenSceneProject([HdkParameterDoc("scprojPath", "The file path of the scene project to open")]string scprojPath)
        {
            // The checks run in order: existence, then extension, then build folder, and each
            // failure throws a plain Exception with the path in the message, so scripts see why
            // the open was refused.
            if (!File.Exists(scprojPath))
            {
                string errorString = string.Format("Failed to open scene project '{0}', the file could not be found", scprojPath);
                throw new Exception(errorString);
            }

            //check the file extension is correct.
            if (Path.GetExtension(scprojPath) != ".scproj")
            {
                // The extension compare is exact and case-sensitive, so "Scene.SCPROJ" is refused
                // even though it names the same kind of file.
                string errorString = string.Format("Failed to open '{0}', file was not a scene project (scproj) file", scprojPath);
                throw new Exception(errorString);
            }

            //Check that the file is within the current open build.
            if (!PathUtils.FileIsInBuildFolder(scprojPath))
            {
                // The message includes the current build folder so a script author can see which
                // root the path was checked against.
                string errorString = string.Format("Failed to open scene project '{0}', the file was not under the current build folder '{1}'", scprojPath, PathUtils.GetBuildFolder());
                throw new Exception(errorString);
            }

            //open the scene project document.
            SceneFileCommands fileCommands = LevelEditorApplication.Plugins.GetPlugin<SceneFileCommands>();
            // The document editor plugin supplies the file type passed to OpenDocument, which
            // tells the file commands how to load the project.
            IDomDocumentEditor documentEditor = LevelEditorApplication.Plugins.GetPlugin<IDomDocumentEditor>();

            // Opening goes through the same file commands plugin the events come from, so a
            // successful open raises OnOpened.
            fileCommands.OpenDocument(scprojPath, documentEditor.EditorInfo.FileType);

        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets the current open scene in the Scene Editor or None if no scene is open
        /// </summary>
        [HdkAccess(HdkAccessType.Public)]
        [HdkPropertyDoc("CurrentScene", "Gets the current open scene in the Scene Editor or None if no scene is open")]
        [HdkVersion("1.60")]
        public static HomeScene CurrentScene
        {
            get
            {
                // A document that is active but not a SceneDocument counts as no open scene and
                // yields null, which scripts see as None.
                SceneDocument document = DomDocument.ActiveDocument as SceneDocument;
                if (document == null)
                {
                    return null;
                }
                else
                {
                    // A fresh wrapper is built on every read, so two reads are not the same object
                    // even for the same document.
                    return new HomeScene(document);
                }
            }
        }
        #endregion
        #region Private Members
        /// <summary>
        /// Plugin which contains commands for opening/saving/exporting/packaging scene documents
        /// </summary>
        private static SceneFileCommands m_sceneFileCommands;
        #endregion
        #region Public Interface

        /// <summary>
        /// Exports the current scene open in the Scene Editor generating a (.scene) file
        /// </summary>
        /// <param name="validate"> Whether to validate the exported scene</param>
        /// <returns>Returns true if the Export succeeded</returns>
        [HdkMethodDoc("Export", "Exports the current scene open in the Scene Editor generating a (.scene) file")]
        [HdkVersion("1.60")]
        [HdkAccess(HdkAccessType.Public)]
        [return: HdkReturnValueDoc("string", "Returns true if the Export succeeded")]
        public static bool Export([HdkParameterDoc("validate", "Whether to validate the exported scene")] bool validate)
        {

            // The first argument is always false here; only the validate flag is under the
            // caller's control, and the result is passed back as is.
            return m_sceneFileCommands.ExportToScene(false, validate);
        }
        #endregion
    }
}
