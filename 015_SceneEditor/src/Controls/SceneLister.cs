using System.Collections.Generic;
using System.Windows.Forms;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Games.Editors;

using SceneInterfaces;

namespace SceneEditor.Controls
{
    /// <summary>
    /// Project lister whose Init and SelectContext defer entirely to ProjectLister.
    /// </summary>
    public class SceneLister : ProjectLister
    {
        #region Fields
        private DomComplexType[] m_types;
        #endregion

        #region Properties
        /// <summary>
        /// Initialises this lister with the specified plugin dictionary.
        /// </summary>
        /// <param name="plugins">The plugin dictionary providing access to all
        /// common plugins.</param>
        protected override bool Init(PluginDictionary plugins)
        {
            return base.Init(plugins);
        }

        protected override Pridaren.Dom.Editors.DomEditorContext SelectContext(IEnumerable<DomEditorContext> openContexts)
        {
            return(base.SelectContext(openContexts));
        }

        public void SetSelectableList(DomComplexType[] types)
        {
            // The types are stored before Bind, so the rebind sees the new array.
            m_types = types;
            Bind();
        }
        #endregion
    }
}
