using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Games.Viewers;

namespace SceneEditor
{
    /// <summary>
    /// Helpers for game objects that the editor creates itself.
    /// </summary>
    public static class GameObjectUtils
    {
        /// <summary>
        /// Gives a new game object its transform children with the identity values: no
        /// translation or rotation and a unit scale.
        /// </summary>
        public static void Inititialise(IRenderableNode gameObject)
        {
            gameObject.InternalObject.Construct();
            gameObject.Translation = new Vec3F(0, 0, 0);
            gameObject.Rotation = new Vec3F(0, 0, 0);
            gameObject.Scale = new Vec3F(1, 1, 1);
        }
    }
}
