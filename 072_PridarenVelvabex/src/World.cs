using Pridaren.Dom;

namespace Pridaren.Velvabex
{
    /// <summary>
    /// The root of a velvabex file: its scenes, found by name</summary>
    public class World : DomObjectInterface
    {
        internal static void InitMetadata(DomSchema schema)
        {
            Type = schema.GetComplexType("worldType");
            SceneElement = Type.GetChild("scene");
        }

        internal static DomComplexType Type;
        internal static DomMetaElement SceneElement;

        /// <summary>
        /// Gets the scene whose name is given (as an instance's target: "name" or "#name"), or null</summary>
        public DomObject GetNamedScene(string name)
        {
            name = name.TrimStart('#');
            foreach (DomObject scene in InternalObject.GetChildren(SceneElement))
            {
                if ((string)scene.GetAttribute("name") == name)
                    return scene;
            }
            return null;
        }
    }
}
