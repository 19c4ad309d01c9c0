/*
 * Chooses which child of a level-of-detail group to show from how far the group's bounding-box
 * center lies from the camera. Init keeps a sorted copy of the group's thresholds. Each Traverse
 * finds the first sorted threshold at or beyond that distance and maps it back to its position in
 * the unsorted threshold list. It then shows the child at that position and hides every other
 * child that has IVisible. A distance beyond every threshold selects the child one past the last
 * threshold.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.VectorMath;

using Pridaren.Core;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;
using Pridaren.Games.Dom.Geometry;
using Pridaren.Pipelines.Geometry;
using Pridaren.Dom.Scene;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// Shows the child of a LodGroup that matches the distance to the camera</summary>
    public class RenderLodGroup : RenderObject, ISetsLocalTransform
    {
        protected override bool CanAttach(DomObject obj)
        {
            // Reads the group through base.As rather than the obj argument and keeps it for Init
            // and Traverse; attaching fails when no ILodGroup is available.
            m_lodGroup = base.As<ILodGroup>();
            return (m_lodGroup != null);
        }
        
        public override bool Init(SceneNode node)
        {
            // The sorted copy lets the scan in Traverse stop at the first interval not below the
            // distance; the unsorted Thresholds list still decides which child each threshold
            // belongs to.
            m_intervals = new List<float>(m_lodGroup.Thresholds);
            
            m_intervals.Sort();

            return true;
        }

        protected override Box GetBoundingBoxObjectSpace()
        {
            return m_lodGroup.BoundingBox;
        }
        
        public override TraverseState Traverse(Stack<Pridaren.Dom.Rendering.SceneNode> graphPath, IRenderAction action, Pridaren.Graphics.Camera camera, ICollection<TraverseNode> list)
        {
            //Get the inherited traverse state
            TraverseState renderInheritState = action.TraverseState;

            //Get the bounding box of the geometry
            Box boundingBox = new Box();
            boundingBox.Extend(m_lodGroup.BoundingBox);

            //Transform the bounding box by the model matrix
            boundingBox.Transform(action.TopMatrix);

            //Get the center position
            Vec3F boundingCenter;
            camera.ViewMatrix.Transform(boundingBox.Centroid, out boundingCenter);
            
            //Get interval
            float range = -boundingCenter.Z;

            // Example: thresholds {50, 10, 100} sort to {10, 50, 100}. A distance of 30 stops at
            // 50 (rangeIndex 1), which sits at position 0 in Thresholds, so child 0 is shown. A
            // distance of 150 passes all three, giving index 3.
            int rangeIndex = 0;
            foreach (float interval in m_intervals)
            {
                if (range <= interval)
                {
                    break;
                }
                rangeIndex++;
            }

            //default index
            int index = 0;
            
            //Beyond the largest interval the last level is used
            if (rangeIndex >= m_intervals.Count)
            {
                index = m_lodGroup.Thresholds.Count;
            }
            else
            {
                foreach (float threshold in m_lodGroup.Thresholds)
                {
                    // Matches by tolerance instead of exact equality; if threshold values repeat,
                    // the first occurrence in Thresholds wins.
                    if (Math.Abs(threshold - m_intervals[rangeIndex]) < 0.000001f)
                    {
                        break;
                    }

                    index++;
                }
            }

            //Show only the child at the selected index
            IEnumerable<DomObject> children = DomLogicalHierarchy.GetChildren(InternalObject);
            int i = 0;
            // Children lacking IVisible are left unchanged but still count toward i, so index
            // refers to the child order as a whole.
            foreach (DomObject child in children)
            {
                IVisible visible = child.CreateInterface<IVisible>();
                if (visible != null)
                {
                    visible.Visible = (i == index);
                }

                i++;
            }

            return TraverseState.Continue;
        }
        
        /// <summary>
        /// Nothing set in Traverse needs undoing after the children are traversed.
        /// </summary>
        public override TraverseState PostTraverse(Stack<Pridaren.Dom.Rendering.SceneNode> graphPath, IRenderAction action, Pridaren.Graphics.Camera camera, ICollection<TraverseNode> list)
        {
            return TraverseState.Continue;
        }
        
        public override Type[] GetDependencies()
        {
            return new Type[] { };
        }
        
        private ILodGroup m_lodGroup;

        private List<float> m_intervals;
    }
}
