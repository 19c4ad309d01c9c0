using System.Collections.Generic;
using System.Windows.Forms;

using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors.Linears
{
    /// <summary>
    /// This class encapsulates an instance of an input object which has been
    /// referenced by an "Instancer"
    /// </summary>    
    public class InstanceInfo
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="reference">The reference being instanced</param>
        /// <param name="transfrom">The transform for the instance</param>
        public InstanceInfo(IDomObjectReference reference, Matrix4F transfrom)
        {
            Reference = reference;
            Transform = transfrom;
        }
        
        /// <summary>
        /// Gets the reference
        /// </summary>
        public readonly IDomObjectReference Reference;

        /// <summary>
        /// Gets the transform
        /// </summary>
        public readonly Matrix4F Transform;        
    }

    /// <summary>
    /// Utilities class used for instanced objects
    /// </summary>
    public static class InstancerUtils
    {
        /// <summary>
        /// Projects the supplied instance matrix translation by the supplied projection direction.
        /// Strikes the first object within "objects" parameter.
        /// </summary>
        /// <param name="instance">Instance matrix</param>
        /// <param name="objects">Collection of objects to project on</param>
        /// <param name="projectionDirection">Direction of projection</param>
        /// <param name="instancer">The instancer object</param>
        /// <param name="biDirectionalProjection">Unidirectional/bidirectional projection</param>
        /// <returns>The transformed (projected) instance matrix</returns>
        public static Matrix4F Project(Matrix4F instance, IEnumerable<DomObject> objects, Vec3F projectionDirection, DomObject instancer, bool biDirectionalProjection)
        {
            // The result starts as a copy of the input, so a miss in both directions returns the
            // instance matrix unchanged.
            Matrix4F transform = new Matrix4F(instance);
            Vec3F translate = instance.Translation;            

            // GameObjects local transform may be different to world transforms of parents,
            // which would mess up projecting our instance onto the terrain or objects. 
            // to combat that, we create the world space transform which includes all parent world transforms.
            // then compute the projected coords using this matrix and convert back into local space
            // before setting the translation back up

            Matrix4F worldSpaceTransform = CalcWorldSpaceTransform(instancer);
            
            // The ray is cast from the instance position in world space, since the objects being
            // struck are tested in world space.
            worldSpaceTransform.Transform(translate, out translate);

            Ray3F ray = new Ray3F(translate, projectionDirection);
            Vec3F projected;
            
            IntersectAction intersect = new IntersectAction();
            // Only the first hit along the ray is used; projectionDirection is used as given and
            // is not normalized here.
            bool hit = intersect.Do(objects, ray, out projected);

            if (hit == false)
            {
                // if we are supporting bidirectional projection, then project in opposite dir too
                if (biDirectionalProjection == true)
                {
                    // The reverse ray starts from the same world-space point, so a surface above
                    // the instance can be struck when nothing lies below it.
                    Ray3F inverseRay = new Ray3F(translate, -projectionDirection); // negative ray
                    hit = intersect.Do(objects, inverseRay, out projected);                    
                }
            }
            if (hit == true)
            {
                // revert transformation
                worldSpaceTransform.Invert(worldSpaceTransform);
                
                // The matrix was inverted in place just above, so this maps the world-space hit
                // back into the instancer's local space.
                worldSpaceTransform.Transform(projected, out projected);

                // set instance translation
                transform.Translation = projected;                              
            }

            return transform;
        }

        /// <summary>
        /// Computes world space transforms - accumulated from the supplied object, to the root node
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static Matrix4F CalcWorldSpaceTransform(DomObject obj)
        {
            // Starts from the identity, so an object chain with no renderable nodes yields the
            // identity and projection happens in local space.
            Matrix4F worldSpaceTransform = new Matrix4F();

            // calculate world space transform
            while (obj != null)
            {                
                // Objects without IRenderableNode are skipped but the walk still continues to
                // their parent.
                IRenderableNode renderableNode = obj.CreateInterface<IRenderableNode>();                

                if (renderableNode != null)
                {                    
                    // Each parent transform is multiplied on the right, accumulating child-to-root
                    // so a local point ends up in world space.
                    worldSpaceTransform.Mul(worldSpaceTransform, renderableNode.Transform);                                  
                }
                
                obj = obj.Parent;
            }

            return worldSpaceTransform;
        }
    }
}
