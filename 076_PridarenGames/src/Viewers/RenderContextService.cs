/*
 * Plugin that creates a single Scene when Init runs and exposes it through a read-only property.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;

using Sce.Atf;
using Pridaren.VectorMath;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;

using Tao.OpenGl;

using Pridaren.Dom.Rendering;
using Pridaren.Editors.Plugins;


namespace Pridaren.Games.Viewers
{
    public class RenderContextService : PluginBase
    {
        public RenderContextService()
        {
        }

        protected override bool Init(PluginDictionary plugins)
        {
            // Each Init call replaces the scene; until Init first runs, the Scene property returns
            // null.
            m_scene = new Scene();

            return true;
        }

        public Scene Scene
        {
            get { return m_scene; }
        }

        private Scene m_scene;
    }
}
