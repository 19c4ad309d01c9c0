using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Controls;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Graphics;
using Pridaren.Games.Editors;
using Pridaren.VectorMath;

using SceneInterfaces;
using GameObjectFolder = Pridaren.Games.Editors.Internal.GameObjectFolder;   // the folder type the game editor registers

namespace SceneEditor.Controls
{
    /// <summary>
    /// Provides a design view for editing objects intended for
    /// game use.
    /// </summary>
    public class SceneDesignView : Pridaren.Games.Editors.DesignView
    {
        /// <summary>
        /// Raised after the design view has followed a change of the selection (016's scripts).
        /// </summary>
        public event EventHandler ObjectSelectionChanged;

        protected override void OnContextSelectionChanged()
        {
            base.OnContextSelectionChanged();
            if (ObjectSelectionChanged != null)
                ObjectSelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Initialises this control with the specified plugin dictionary.
        /// </summary>
        /// <param name="plugins">The dictionary containing references to all
        /// necessary plugins.</param>
        /// <returns><b>true</b> if the initialisation was successful.</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            return base.Init(plugins);
        }

        /// <summary>
        /// Determines whether the specified dom object can be inserted into
        /// this design view wrt the annotations.
        /// </summary>
        /// <param name="domObject">The dom object being queried.</param>
        /// <returns><b>If the object can be inserted.</b>.</returns>
        protected override bool CanInsert(DomObject domObject)
        {
            // A type is excluded when its local name appears among the "name" values of the
            // sceneeditor.exclude annotations on GameObjectFolder's type. The match is exact and
            // ignores namespace.
            bool result = true;

            IEnumerable<string> valuesFound = GameObjectFolder.Type.FindAnnotations("sceneeditor.exclude", "name");
            foreach (string value in valuesFound)
            {
                if (value == domObject.Type.Name.Name)
                {
                    result = false;
                    break;
                }
            }

            if (result)
            {
                // The base rules are consulted only for types that are not excluded.
                result = base.CanInsert(domObject);
            }

            return result;
        }
    }
}
