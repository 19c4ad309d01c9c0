using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;

namespace Pridaren.Velvabex
{
    /// <summary>
    /// The root of a velvabex file: its scenes, found by name; its bounds are those of the
    /// meshes, instances and level-of-detail groups it holds (the bounds of an object showing it)</summary>
    public class World : DomObjectInterface, IBoundable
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

        public Box CalculateBoundingBox()
        {
            m_box = new Box();
            var pending = new List<DomObject>(InternalObject.Children);
            for (int i = 0; i < pending.Count; i++)
            {
                IBoundable boundable = pending[i].CreateInterface<IBoundable>();
                if (boundable != null)
                    m_box.Extend(boundable.BoundingBox);
                else
                    pending.AddRange(pending[i].Children);
            }
            return m_box;
        }

        public Box BoundingBox
        {
            get { return m_box ?? CalculateBoundingBox(); }
            set { m_box = value; }
        }

        public void BindBoundingBox(IList<DomObject> constraint) { }
        public void UnbindBoundingBox(IList<DomObject> constraint) { }
        public void BindInputDataSet(IList<DomObject> constraint) { }

        public bool Visible { get; set; } = true;

        private Box m_box;
    }
}
