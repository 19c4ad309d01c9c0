using Pridaren.Dom;
using Pridaren.Editors.Plugins;

namespace Pridaren.Velvabex
{
    /// <summary>
    /// The velvabex plug-in (Pridaren.Velvabex.pll, loaded from the scene editor's plug-in folder):
    /// gives the velvabex schema's types their interfaces (a mesh draws its triangles). The schema is loaded by the host
    /// beforehand; Init fails while none is.</summary>
    public class VelvabexPlugin : PluginBase
    {
        protected override bool Init(PluginDictionary plugins)
        {
            bool found = false;
            foreach (DomSchema schema in DomSchemaRegistry.GetSchemas())
            {
                if (schema.GetComplexType("lodgroupType") == null)
                    continue;
                World.InitMetadata(schema);
                Node.InitMetadata(schema);
                Instance.InitMetadata(schema);
                LodGroup.InitMetadata(schema);
                Mesh.InitMetadata(schema);
                DomInterfaceRegistry.RegisterInterface<World>(World.Type);
                DomInterfaceRegistry.RegisterInterface<Node>(Node.Type);
                DomInterfaceRegistry.RegisterInterface<Instance>(Instance.Type);
                DomInterfaceRegistry.RegisterInterface<LodGroup>(LodGroup.Type);
                DomInterfaceRegistry.RegisterInterface<Mesh>(Mesh.Type);
                found = true;
            }
            return found && base.Init(plugins);
        }
    }
}
