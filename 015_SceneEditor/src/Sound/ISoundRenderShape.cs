/*
 * A shape that renders itself, reacts to attribute changes and reports its bounding box.
 */
using Pridaren.Dom;
using Pridaren.VectorMath;

namespace SceneEditor.Sound
{
    internal interface ISoundRenderShape
    {
        void Render();

        void OnAttributeChanged(AttributeEventArgs e);

        Box GetBoundingBox();
    }
}
