using System;
using SceneEditor;
using SceneEditor.Controls;
using Home.Scripting.Attributes;

namespace HdkApi.SceneEditor.Selection
{
    /// <summary>
    /// Static class which provides access to selection information from the Scene Editor
    /// </summary>
    [HdkClassDoc("SelectionManager", "Provides events and data relating to the current selection in the Scene Editor")]
    [HdkAccess(HdkAccessType.Public)]
    [HdkAuthor("script_author@example.com")]
    [HdkVersion("1.55")]
    [HdkExample("selection_example.py")]
    [HdkTest("Selection_test.py")]
    [HDKLibrary("Selection")]
    public static class SelectionManager
    {

        #region Constructors

        /// <summary>
        /// Statically initializes an instance of the <see cref="HdkApi.SceneEditor.Selection.SelectionManager"/> class.
        /// </summary>
        static SelectionManager()
        {
            // If the design view plugin is absent, SelectionChanged is never raised, though
            // scripts can still subscribe without error.
            m_sceneDesignView = LevelEditorApplication.Plugins.GetPlugin<SceneDesignView>();
            if (m_sceneDesignView != null)
            {
                m_sceneDesignView.ObjectSelectionChanged += new EventHandler(View_Selection_Changed);
            }
        }
        #endregion

        #region Event Handling
        
        /// <summary>
        /// Handles the ObjectSelectionChanged event of the scene design view.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private static void View_Selection_Changed(object sender, EventArgs e)
        {
            // Copying SelectionChanged to a local before the null check would avoid a race with a
            // handler unsubscribing on another thread; here it is read twice.
            if (SelectionChanged != null)
            {
                // Scripts get a null sender and empty args, so they must read the selection
                // themselves rather than from the event.
                SelectionChanged(null, EventArgs.Empty);
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Event triggered when the current selection in the Scene Editor changes
        /// </summary>
        [HdkAccess(HdkAccessType.Public)]
        [HdkEventDoc("SelectionChanged", "Event triggered when the current selection in the Scene Editor changes")]
        [HdkVersion("1.55")]
        public static event System.EventHandler SelectionChanged;
        #endregion
        #region Private Members
        
        /// <summary>
        /// Reference to the scene design view from the Scene Editor
        /// </summary>
        private static SceneDesignView m_sceneDesignView;
        #endregion
    }
}
