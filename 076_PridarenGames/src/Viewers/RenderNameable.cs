using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sce.Atf;
using Pridaren.VectorMath;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Tao.OpenGl;

using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;


namespace Pridaren.Games.Viewers
{
    public class RenderNameable : RenderObject, IBeforeLocalTransform
    {
        private INameable m_nameable;
        private IBoundable m_boundable;
        private bool m_captionFlagSet = true;           // initialized to TRUE for backwards-compatible default display behavior; overridden by attribute change handler
        private bool m_forcedOn;                        // if due to selection, object's caption display must be forced ON even if flag (and its restoration) got overridden by user later
        private bool m_forcedOff;                       // if in selected tank or otherwise scene clutter, force scene entity caption OFF
        private string m_name;                          // by putting this into entity scene node, we don't have to climb up the graph path to get it,
                                                        // and cache in attribute change handler, which doesn't have the graph path

        protected override bool CanAttach(DomObject domObject)
        {
            m_nameable = this.As<INameable>();           // attached DomObject's INameable, which may be null; we must not assign this to the non-INameable display name (caption) member!
            m_boundable = this.As<IBoundable>();

            // Attaches only when both a name and a bounding box are available.
            if (m_nameable != null && m_boundable != null)
            {
                m_name = m_nameable.Name;                   // cache name string for convenience

                DomMetaAttribute flags = domObject.Type.GetAttribute("displayFlags");

                if (flags != null)
                {
                    // Bit 0x02 of displayFlags is the caption flag; a value of 3 sets it and 5
                    // clears it. Types without the attribute keep the default of true.
                    m_captionFlagSet = ((int)domObject.GetAttribute(flags) & (int)DisplayFlags.Caption) == 0 ? false : true;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Flag for forcing name display off. Typically used for forcing off all but the selected
        /// scene entities in a tank.
        /// </summary>
        /// <remarks>Will retain display name when captions toggled off and on via menus/hot key.</remarks>
        public bool ForcedOff
        {
            get { return m_forcedOff; }
            set
            {
                // Setting either force flag true clears the other, so the latest true setting wins
                // whatever the call order.
                m_forcedOff = value;

                // Caption must be really off! Override to ensure desired behavior given unknown call order.
                if (m_forcedOff) m_forcedOn = false;
            }
        }

        public bool ForcedOn
        {
            get { return m_forcedOn; }
            set
            {
                m_forcedOn = value;

                // Caption must be really on! Override to ensure desired behavior given unknown call order.
                if (m_forcedOn) m_forcedOff = false;
            }
        }

        public override Pridaren.Dom.Rendering.TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Pridaren.Graphics.Camera camera, ICollection<TraverseNode> traverseList)
        {
            // A caption shows when visible and either the caption bit is set without ForcedOff or
            // ForcedOn is set. ForcedOn overrides the flag. No node is queued otherwise, so Render
            // is never reached.
            if (m_boundable.Visible)
            {
                // Replicate flag condition here to avoid later creation of TraverseNode in Render event

                if ((m_captionFlagSet && !m_forcedOff) || m_forcedOn)
                {
                    RenderState r = new RenderState();
                    // With the depth buffer off, the caption draws over geometry instead of being
                    // hidden by it.
                    r.RenderMode = RenderMode.Wireframe | RenderMode.DisableZBuffer;
                    r.WireframeColor = new Vec4F(1, 1, 1, 1);       // white display for name

                    TraverseNode traverseNode = renderAction.GetUnusedNode();
                    traverseNode.Init(renderAction.RenderObject, renderAction.TopMatrix, graphPath, r);
                    traverseList.Add(traverseNode);
                }
            }

            return renderAction.TraverseState;
        }

        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Pridaren.Graphics.Camera camera)
        {
            // The push and pop keep the caption's translation from affecting later objects.
            Gl.glPushMatrix();

            {
                Util3D.glMultMatrixf(action.TopMatrix);

                if (m_boundable != null)
                {
                    Box b = m_boundable.BoundingBox;
                    // A box from (0,0,0) to (2,4,6) gives a centre of (1,2,3).
                    Vec3F center = (b.Min + b.Max)/2f;           // typically origin as expected then
                    Gl.glTranslatef(center.X, center.Y, center.Z);
                }

                // Render name decal

                if (m_name != null)
                {
                    // Text starts at the translated origin, the box centre.
                    Gl.glRasterPos3f(0, 0, 0);
                    OpenGlCore.DrawText(m_name);
                }
            }

            Gl.glPopMatrix();
        }


        public override Type[] GetDependencies()
        {
            return new Type[0] {};
        }

        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            if (e.MetaAttribute.Name == "name")
            {
                // Re-cache on rename so Render always draws the current name.
                m_name = m_nameable.Name;
            }
            else if (e.MetaAttribute.Name == "displayFlags")
            {

                // Same bit test as in CanAttach, applied to the new value so the cached flag
                // follows edits.
                m_captionFlagSet = ((int)e.NewValue & (int)DisplayFlags.Caption) == 0 ? false : true;
            }
        }
    }
}
