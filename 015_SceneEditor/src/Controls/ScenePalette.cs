/*
 * A palette plugin that adds nothing to DomPalette: its constructor and Init only forward to the
 * base class.
 */
using System.Windows.Forms;
using System.Drawing.Design;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Internal;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace SceneEditor.Controls
{
	public class ScenePalette : DomPalette
	{

		public ScenePalette() : base() {}

        protected override bool Init(PluginDictionary plugins)
        {
            return base.Init(plugins);
        }
	}
}
