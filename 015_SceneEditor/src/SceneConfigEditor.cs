using System;
using Pridaren.Dom.Editors;
using Pridaren.Dom;
using Pridaren.Editors.Plugins;
using Pridaren.Games;
using Pridaren.Games.Editors;

namespace SceneEditor
{
    /// <summary>
    /// Game editor for scene files. It makes SceneDocument documents and also accepts any object
    /// that can give IImportable.
    /// </summary>
    public class SceneConfigEditor : GameEditor
    {
        /// <summary>
        /// Overriden from the BaseEditor, this sets up the manager in the application
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        protected override bool Init(PluginDictionary plugins)
        {
            // Plugins are stored before base.Init, so they are already set if anything the base
            // calls needs them.
            m_plugins = plugins;

            bool result = base.Init(plugins);

            return result;
        }

        private PluginDictionary m_plugins;

        public SceneConfigEditor(string gameFileExtension) : base(gameFileExtension)
        {
        }

        protected override bool CanInsert(DomObject domObject)
        {
            // Importable objects can always be inserted, whatever the base editor would decide.
            if (domObject.CanCreateInterface<IImportable>())
            {
                return true;
            }
            return base.CanInsert(domObject);
        }


        protected override DomObject Insert(DomObject domObject)
        {
            return base.Insert(domObject);
            
        }

        /// <summary>
        /// Uses SceneDocument.CreateCollection for both new and existing files; isNew is ignored.
        /// </summary>
        public override DomCollection CreateCollection(Uri uri, bool isNew)
        {
            return SceneDocument.CreateCollection(uri);
        }

        /// <summary>
        /// Scenes are read and written by the ScenePersister, whose links are relative to the
        /// project root (the XmlResourceResolver's "resource_root"); the models they link by the
        /// MdlXmlPersister.
        /// </summary>
        protected override void RegisterPersisters()
        {
            DomPersister.RegisterPersister(new ScenePersister(new XmlResourceResolver()));
            DomPersister.RegisterPersister(new MdlXmlPersister());
        }

        protected override DomDocument CreateDocument(DomCollection collection)
        {
            return new SceneDocument(collection, this);
        }

        protected override void OnDocumentOpened(DomDocument document, bool read)
        {
            base.OnDocumentOpened(document, read);
        }
    }
}
