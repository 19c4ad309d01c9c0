using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Services;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using System;

namespace SceneEditor
{
    /// <summary>
    /// Class with CanDo flag for event arg structure
    /// </summary>
    public class CanDoSceneEventArgs : EventArgs
    {
        /// <summary>
        /// Gets and sets CanDo
        /// </summary>
        public bool CanDo
        {
            // Starts true, so a handler that never sets it leaves the command available; any
            // handler can set it false.
            get { return m_canDo; }
            set { m_canDo = value; }
        }

        /// <summary>
        /// private instance flag 
        /// </summary>
        private bool m_canDo = true;
    }
}
