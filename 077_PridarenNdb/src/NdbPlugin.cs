/*
 * Sets up support for .ndb scene files when the plugin starts. It loads the schema, registers a
 * persister for the "ndb" extension, and registers the DOM interfaces for scene, mesh, region,
 * prim set, vertex data and shader nodes. It also hooks collection insertion so that collections
 * rooted in a scene database become read-only. Thumbnail and content type handling are registered
 * only when those services are present.
 */
using System;

using Pridaren.Editors.Plugins;
using Pridaren.Dom;
using Pridaren.Games.Editors;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;

namespace Pridaren.Ndb
{
	/// <summary>
	/// Plugin that registers the Ndb schema, persister and DOM interfaces.
	/// </summary>
	public class NdbPlugin : PluginBase
	{
        public const string Schema = "ITScene1.xsd";
        
        protected override bool Init(PluginDictionary plugins)
        {
            DomSchemaRegistry.Load(Schema);

            DomPersister.RegisterPersister(
                new DomNdbPersister(new XmlResourceResolver(), "ndb"));

            RegisterInterfaces();

            // The .ndb file is the importer's binary: its collections are read-only, so saving a
            // document never writes this persister's XML over it.
            DomEditor.Repository.CollectionInserted += (sender, e) =>
            {
                // The test is whether the root can expose SceneDb, not the file's extension.
                if (e.NewCollection.RootDomObject.CanCreateInterface<SceneDb>())
                    e.NewCollection.IsReadOnly = true;
            };

            //--- Initialize the thumbnailing
            ThumbnailService ts = plugins.TryGetPlugin<ThumbnailService>();
            // Both services are optional; the plugin initializes without them.
            if (ts != null)
            {
                ts.RegisterResolver(new RenderableThumbnailResolver("ndb"));
            }

            //--- Initialize the Content Type information
            ContentTypeService cts = plugins.TryGetPlugin<ContentTypeService>();
            if (cts != null)
            {
                cts.SetContentType("ndb", "geometry");
            }

            // Base initialization runs last, after every registration above.
            return base.Init(plugins);
        }

        private void RegisterInterfaces()
        {
            DomInterfaceRegistry.RegisterInterface<SceneDb>();
            DomInterfaceRegistry.RegisterInterface<Mesh>();
            DomInterfaceRegistry.RegisterInterface<PrimSet>();
            DomInterfaceRegistry.RegisterInterface<VertexData>();
            DomInterfaceRegistry.RegisterInterface<CgfxShader>();


            DomInterfaceRegistry.RegisterInterface<Region>();
            // The renderer and picking interfaces are registered against Region.Type, so they
            // attach to region nodes. BoundingBoxConstraint is registered for the scene, mesh and
            // region types, giving each of those levels one.
            DomInterfaceRegistry.RegisterInterface<RegionRenderer>(Region.Type);

            DomInterfaceRegistry.RegisterInterface<IntersectRegion>(Region.Type);

            DomInterfaceRegistry.RegisterInterface<BoundingBoxConstraint>(SceneDb.Type);
            DomInterfaceRegistry.RegisterInterface<BoundingBoxConstraint>(Mesh.Type);
            DomInterfaceRegistry.RegisterInterface<BoundingBoxConstraint>(Region.Type);
        }
    }
}
