/*
 * Makes a clothing object from a scene: after the base handler creates the object and its model
 * resource, the scene's materials, fetched through DccComms as XML, replace the materials of the
 * clothing component's first model. Each texture map becomes a texture resource named
 * scene.shadingGroup.map and a map bag that points at that resource by name; the scene's old
 * texture resources are removed first.
 */
using System.Xml;
using Home.Object;

namespace Home.Dcc.Object.Handlers
{
    /// <summary>
    /// Clothing: the clothing component's type is the avatar's character component, and the first
    /// model's materials are the scene's. The modelling program gives the scene's materials
    /// (HIPC_GetMaterials) in the export's form: &lt;Materials&gt;&lt;Material&gt;&lt;ShadingGroup/&gt;&lt;Type/&gt;
    /// &lt;TextureMap&gt;&lt;Name/&gt;&lt;File/&gt;&lt;/TextureMap&gt;...
    /// </summary>
    public class ClothingObjectHandler : ObjectHandler
    {
        public ClothingObjectHandler() : base(ObjectType.Clothing)
        {
        }

        public override Uuid Create(Uuid uuid, SceneInfo sceneInfo)
        {
            Uuid created = base.Create(uuid, sceneInfo);
            SetObjectMaterials(ObjectManager.Instance.GetObject(created), sceneInfo);
            return created;
        }

        public void SetCharacterComponent(IObjectDef objectDef, string componentId)
        {
            SafeObjectAccess.ForceGetComponent(objectDef, "clothing").SetValue("type", componentId);
        }

        /// <summary>Replaces the first model's materials (a new object gets its first model) and their texture resources by the scene's.</summary>
        public void SetObjectMaterials(IObjectDef objectDef, SceneInfo sceneInfo)
        {
            ObjectList models = SafeObjectAccess.ForceGetComponent(objectDef, "clothing").GetData("models") as ObjectList;
            // A null models list leaves model null, so the method returns; an empty list gets a
            // new model bag, otherwise the first item is used, or null if it is not a bag.
            ObjectBag model = (models == null) ? null : (models.Count == 0) ? objectDef.AddObjectBag("model", models) : models[0] as ObjectBag;
            ObjectList materials = (model == null) ? null : model["materials"] as ObjectList;
            // The modelling program is called even when materials is null; a null or empty reply
            // leaves the existing materials and resources untouched.
            string xml = global::DccComms.DccComms.Get(sceneInfo.DccId).Call("HIPC_GetMaterials", sceneInfo.SceneFile) as string;
            if (materials == null || string.IsNullOrEmpty(xml))
                return;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            materials.Clear();
            // The anchored, escaped pattern matches names that begin with the scene name plus a
            // dot, the form built below; for scene chair it covers chair.skin.diffuse.
            SafeObjectAccess.RemoveResources(objectDef, "texture", "^" + System.Text.RegularExpressions.Regex.Escape(sceneInfo.SceneName) + "\\.");
            foreach (XmlElement xmlMaterial in doc.SelectNodes("//Material"))
            {
                string shadingGroup = xmlMaterial.SelectSingleNode("ShadingGroup").InnerText;
                ObjectBag material = objectDef.AddObjectBag("material", materials);
                material["shadingGroup"] = shadingGroup;
                material["type"] = xmlMaterial.SelectSingleNode("Type").InnerText;
                foreach (XmlElement xmlMap in xmlMaterial.SelectNodes("TextureMap"))
                {
                    string mapName = xmlMap.SelectSingleNode("Name").InnerText;
                    // Scene chair, shading group skin and map diffuse give chair.skin.diffuse.
                    string resourceName = sceneInfo.SceneName + "." + shadingGroup + "." + mapName;
                    SafeObjectAccess.ForceSetResource(objectDef, resourceName, "texture", xmlMap.SelectSingleNode("File").InnerText);
                    ObjectBag map = objectDef.AddObjectBag("map", (IParentable)material["maps"]);
                    map["name"] = mapName;
                    map["source"] = resourceName;
                    map["format"] = "resource";
                }
            }
        }
    }
}
