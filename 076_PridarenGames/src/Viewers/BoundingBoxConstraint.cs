/*
 * Keeps an IBoundable's bounding box in step with its inputs. Attaching caches the IBoundable,
 * Bind wires its input data set and output box, and each Tick recomputes the box and stores it
 * back. Child insertions and removals keep the Inputs set current while the constraint runs.
 */
using System.Collections.Generic;

using Pridaren.Dom;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// Constraint that calculates the bounding box of its inputs, and sets it.
    /// </summary>
    public class BoundingBoxConstraint : DomConstraint, Pridaren.Dom.Rendering.IBuildSceneNode
    {
        // Attach only to objects that support IBoundable.
        protected override bool CanAttach(DomObject domObject)
        {
            // CanAttach also caches m_boundable; Bind, Tick and OnChildInserted dereference it
            // without a null check, so they depend on attachment having succeeded.
            m_boundable = As<IBoundable>();
            return m_boundable == null ? false : true;
        }

        public override void Bind()
        {
            m_boundable.BindInputDataSet(Inputs);
            m_boundable.BindBoundingBox(Outputs);
        }

        public override bool Tick(int nTimeStamp)
        {
            // Returns true on every call, after recomputing and assigning the box.
            Pridaren.VectorMath.Box rBox = m_boundable.CalculateBoundingBox();
            m_boundable.BoundingBox = rBox; 
            return true;
        }

        protected override void OnChildInserted(ChildEventArgs e)
        {
            IEnumerable<DomObject> children = DomLogicalHierarchy.GetChildren(InternalObject);
           IBoundable boundable;
           foreach (DomObject child in children)
           {
               // Only the newly inserted child is acted on. A boundable child feeds its own box
               // into Inputs; any other child clears Inputs and rebuilds the whole input set from
               // m_boundable.
               if (child == e.NewChild)
               {
                   boundable = child.CreateInterface<IBoundable>();
                   if (boundable != null)
                   {
                       boundable.BindBoundingBox(Inputs);
                   }
                   else // must be a new input, since someone added another child.
                   {
                        Inputs.Clear();
                        m_boundable.BindInputDataSet(Inputs);
                   }
               }
           }
        }

        protected override void OnChildRemoved(ChildEventArgs e)
        {
            // The removed child is read from e.NewChild. A boundable child has its box unbound
            // from Inputs; any other child is removed from Inputs directly.
            IBoundable boundable = e.NewChild.CreateInterface<IBoundable>();
            if (boundable != null)
            {
                boundable.UnbindBoundingBox(Inputs);
            }
            else
            {
                Inputs.Remove(e.NewChild); // remove anything else, because it might be a bounding box type.
            }
        }


        #region IBuildSceneNode Members

        public virtual bool CreateByGraphBuilder
        {
            get { return true; }
        }

        public virtual void OnBuildNode(Pridaren.Dom.Rendering.SceneNode node)
        {
          
        }

        #endregion

        IBoundable m_boundable;
    }
}
