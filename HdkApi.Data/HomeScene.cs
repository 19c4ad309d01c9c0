using Home.Scripting.Attributes;
using Pridaren.Games.Editors;

namespace HdkApi.Data.Scene
{
    /// <summary>
    /// A scene as the scripts see it: the scene editor hands one to script events for the scene
    /// document it opens, saves, exports or packages.
    /// </summary>
    [HdkAccess(HdkAccessType.Public)]
    [HdkClassDoc("HomeScene", "A scene of the scene editor")]
    public class HomeScene
    {
        private readonly GameDocument m_document;

        public HomeScene(GameDocument document)
        {
            m_document = document;
        }

        /// <summary>The scene file's full path.</summary>
        public string Path
        {
            get { return m_document.PathName; }
        }
    }
}
