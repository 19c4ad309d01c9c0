using System.Collections.Generic;
using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Tao.OpenGl;

namespace Pridaren.Games.Editors.DisplayProxies
{
    /// <summary>
    /// Base implementation for internal displaying of scene nodes.</summary>
    public abstract class DisplayProxyShape : IDisplayProxyShape
    {
        /// <summary>
        /// Gets the render state used to render this shape</summary>
        public RenderState RenderState
        {
            // The same instance is returned every time, so InitRender's changes persist and are
            // seen by Traverse through this property.
            get { return m_renderState; }
        }

        /// <summary>
        /// Gets or sets the local pivot of the display shape, which is composed with the
        /// scene node's transforms when rendering</summary>
        public Matrix4F LocalPivot
        {
            get { return m_localPivot; }
            set { m_localPivot = value; }
        }

        /// <summary>
        /// Gets or sets the wireframe color of the display shape. If given, this overrides the
        /// level's wireframe color. Otherwise, the wireframe color is visible on non-translucent
        /// parts of the shape.</summary>
        public Vec4F WireframeColor
        {
            get { return m_wireframeColor; }
            set
            {
                // Setting the color, even to the default value, marks it present so InitRender
                // stops inheriting it; there is no way to clear the flag again.
                m_wireframeColor = value;
                m_wireframeColorPresent = true;
            }
        }

        /// <summary>
        /// Gets or sets the solid color of the display shape. If given, this overrides the level's
        /// solid color. Otherwise, the solid color is visible on non-wireframe parts of the shape.</summary>
        public Vec4F SolidColor
        {
            get { return m_solidColor; }
            set
            {
                m_solidColor = value;
                m_solidColorPresent = true;
            }
        }

        /// <summary>
        /// Calculates the bound box of this shape</summary>
        /// <returns>Bound box</returns>
        /// <remarks>By default, returns an empty bound box. Subclasses should override this</remarks>
        public virtual Box CalculateBoundingBox()
        {
            return new Box();
        }

        /// <summary>
        /// Gets the IIntersectable interface. Subclasses can implement either IGeometricPick or IIntersectable.</summary>
        /// <returns>IIntersectable interface or null if this shape doesn't implement the IIntersectable interface</returns>
        public virtual IIntersectable GetIntersectable()
        {
            return this as IIntersectable;
        }

        /// <summary>
        /// Initializes this shape for rendering</summary>
        /// <param name="node">This shape's owner</param>
        /// <returns>True if this shape was initialized for rendering successfully</returns>
        public bool InitRender(SceneNode node)
        {
            // assign wireframe color, if present
            if (m_wireframeColorPresent)
            {
                // Clearing the inherit bit and setting the mode bit together makes the shape's own
                // color win over the level's; the wireframe pass does not also disable depth
                // writes, unlike the solid pass below.
                m_renderState.InheritState &= ~RenderMode.WireframeColor;
                m_renderState.RenderMode |= RenderMode.WireframeColor;
                m_renderState.WireframeColor = m_wireframeColor;

                // use transparency pass if not fully opaque
                if (m_wireframeColor.W < 0.999f)
                    m_renderState.RenderMode |= RenderMode.Alpha;
            }

            // assign solid color, if present
            if (m_solidColorPresent)
            {
                // A translucent solid color also disables depth writes so shapes behind it are not
                // hidden; for example an alpha of 0.5 adds Alpha and DisableZBufferWrite, while an
                // alpha of 0.9995 counts as opaque.
                m_renderState.InheritState &= ~RenderMode.SolidColor;
                m_renderState.RenderMode |= RenderMode.SolidColor;
                m_renderState.SolidColor = m_solidColor;

                // use transparency pass if not fully opaque
                if (m_solidColor.W < 0.999f)
                    m_renderState.RenderMode |= RenderMode.Alpha | RenderMode.DisableZBufferWrite;
            }

            // don't inherit lighting if this shape is not lit
            if ((m_renderState.RenderMode & RenderMode.Lit) == 0)
                m_renderState.InheritState &= ~RenderMode.Lit;

            // Runs after the colors are applied, so a subclass can still adjust the render state;
            // its result is the result of the whole call.
            return InitRenderInternal(node);
        }

        /// <summary>
        /// Renders this shape</summary>
        /// <param name="action">Render action</param>
        /// <param name="state">Current render state</param>
        public void Render(IRenderAction action, RenderState state)
        {
            // apply pivot transform
            Gl.glPushMatrix();

            // The node matrix is applied before the local pivot, so the pivot acts in the node's
            // local space.
            Util3D.glMultMatrixf(action.TopMatrix);
            Util3D.glMultMatrixf(m_localPivot);

            // Wireframe is the default; the solid style is used only when the incoming state has
            // Smooth set.
            Util3D.RenderStyle renderStyle = Util3D.RenderStyle.Wireframe;
            if ((state.RenderMode & RenderMode.Smooth) != 0)
                renderStyle = Util3D.RenderStyle.Solid;

            RenderInternal(action, state, renderStyle);

            Gl.glPopMatrix();
        }

        /// <summary>
        /// Traverses this shape</summary>
        /// <param name="graphPath">Graph path</param>
        /// <param name="renderAction">Render action</param>
        /// <param name="traverseList">Traverse list</param>
        /// <param name="boundingBox">Bound box</param>
        /// <returns>Traverse state</returns>
        public virtual TraverseState Traverse(
            Stack<SceneNode> graphPath,
            IRenderAction renderAction,
            ICollection<TraverseNode> traverseList,
            Box boundingBox)
        {
            // This state object is modified in place below and restored before returning, so every
            // change must have a matching restore.
            RenderState shapeState = renderAction.RenderState;

            // shapeSolid and shapeWire describe the scene's state, while the proxy flags come from
            // this shape's own RenderState.
            bool shapeSolid = (shapeState.RenderMode & RenderMode.Smooth) != 0;
            bool shapeWire = (shapeState.RenderMode & RenderMode.Wireframe) != 0;
            bool proxyShowSolid = (RenderState.RenderMode & RenderMode.Smooth) != 0;

            bool proxyShowSolidWire =
                (((RenderState.RenderMode & RenderMode.Smooth) != 0) &&
                 ((RenderState.RenderMode & RenderMode.Wireframe) != 0));

            bool proxyShowWireOnly =
                (((RenderState.RenderMode & RenderMode.Smooth) == 0) &&
                 ((RenderState.RenderMode & RenderMode.Wireframe) != 0));

            // count solid primitives queued for rendering
            int primsQueued = 0;

            // output parent solid primitive
            if (shapeSolid)
            {
                // A solid primitive is queued only when both the scene and this proxy draw solid;
                // otherwise only the wire pass below can run.
                if (proxyShowSolid)
                {
                    // backup state
                    RenderMode oldRenderMode = shapeState.RenderMode;
                    Vec4F oldSolidColor = shapeState.SolidColor;

                    // clear mode bits we'll set
                    shapeState.RenderMode &= ~RenderMode.Wireframe;
                    shapeState.RenderMode &= ~RenderMode.Textured;
                    shapeState.RenderMode &= ~RenderMode.WireframeColor;

                    // light only if the proxy is lit
                    if ((RenderState.RenderMode & RenderMode.Lit) == 0)
                        shapeState.RenderMode &= ~RenderMode.Lit;

                    // add flags of current proxy mode
                    RenderMode flags = RenderMode.DisableZBuffer | RenderMode.Alpha | RenderMode.DisableZBufferWrite;
                    // Only these three bits come from the proxy; all other bits keep the scene
                    // value. For example, a translucent proxy brings Alpha and DisableZBufferWrite
                    // even when the scene has neither.
                    shapeState.RenderMode = (shapeState.RenderMode & ~flags) | (RenderState.RenderMode & flags);

                    // override proxy state over node state
                    shapeState.SolidColor = RenderState.SolidColor;

                    // output primitive with shape's render data, but with state as computed above
                    TraverseNode traverseNode = renderAction.GetUnusedNode();

                    // The node is built from the temporarily changed state; the restore below must
                    // not run before this call.
                    traverseNode.Init(
                        renderAction.RenderObject,
                        renderAction.TopMatrix,
                        graphPath,
                        shapeState);

                    traverseNode.WorldSpaceBoundingBox = boundingBox;
                    traverseList.Add(traverseNode);

                    // Counting the solid primitive lets a pick pass skip the wire primitive, so
                    // one shape yields only one pick hit.
                    primsQueued++;

                    // restore state
                    shapeState.RenderMode = oldRenderMode;
                    shapeState.SolidColor = oldSolidColor;
                }
            }

            // output wire primitive; when picking, it is skipped if a solid primitive has already been queued
            if ((shapeWire || proxyShowSolidWire || proxyShowWireOnly) && (primsQueued == 0 || !(renderAction is IPickAction)))
            {
                // backup state
                RenderMode oldRenderMode = shapeState.RenderMode;
                Vec4F oldWireColor = shapeState.WireframeColor;

                // clear mode bits we'll set
                shapeState.RenderMode &= ~(RenderMode.Smooth | RenderMode.Wireframe | RenderMode.Textured | RenderMode.Lit | RenderMode.SolidColor | RenderMode.Alpha);
                shapeState.RenderMode |= RenderMode.Wireframe;

                // show wireframe
                if (!shapeWire)
                {
                    shapeState.RenderMode |= RenderMode.Wireframe | RenderMode.WireframeColor;
                    shapeState.WireframeColor = RenderState.WireframeColor;
                }

                // output primitive with shape's render data, but with state as computed above
                TraverseNode traverseNode = renderAction.GetUnusedNode();

                traverseNode.Init(
                    renderAction.RenderObject,
                    renderAction.TopMatrix,
                    graphPath,
                    shapeState);

                traverseNode.WorldSpaceBoundingBox = boundingBox;
                traverseList.Add(traverseNode);

                // restore state
                shapeState.RenderMode = oldRenderMode;
                shapeState.WireframeColor = oldWireColor;
            }

            // This returns the action's own traverse state and never stops traversal on its own.
            return renderAction.TraverseState;
        }

        /// <summary>
        /// Loads the shape from the given DOM object</summary>
        /// <param name="domObject">Dom object</param>
        /// <returns>True if successful</returns>
        public bool Load(DomObject domObject)
        {
            return LoadFrom(domObject);
        }

        /// <summary>
        /// Loads the shape from the given DOM object</summary>
        /// <param name="domObject">Dom object</param>
        /// <returns>True if successful</returns>
        protected internal abstract bool LoadFrom(DomObject domObject);

        /// <summary>
        /// Initializes the shape for rendering, in a derived classes-specific manner.</summary>
        /// <param name="node">Node used as owner of this shape</param>
        /// <returns>True, iff successful</returns>
        /// <remarks>By default, does no initialization. Subclasses can override this method to perform initialization
        /// operations during the InitRender operation.</remarks>
        /// <remarks> An example of a task that subclassed classes may need to do is to get a texture name handle.
        /// Since this class does not define a derived interface for texture display proxies, this method provides
        /// a place for derived classes to get a texture handle during the InitRender operation.</remarks>
        protected virtual bool InitRenderInternal(SceneNode node)
        {
            return true;
        }

        /// <summary>
        /// Renders the shape, in a derived classes-specific manner</summary>
        /// <param name="action">Render action</param>
        /// <param name="state">Current render state</param>
        /// <param name="renderStyle">Current render style</param>
        protected abstract void RenderInternal(IRenderAction action, RenderState state, Util3D.RenderStyle renderStyle);

        /// <summary>
        /// These flags are false until the color setters are called; InitRender reads them to
        /// decide whether to override inherited colors.
        /// </summary>
        private bool m_wireframeColorPresent;
        private bool m_solidColorPresent;

        private Matrix4F m_localPivot = new Matrix4F();
        private Vec4F m_wireframeColor = new Vec4F(1.0f, 1.0f, 1.0f, 1);
        /// <summary>
        /// The defaults are opaque white wire and opaque green solid; they are used only after the
        /// matching setter marks them present.
        /// </summary>
        private Vec4F m_solidColor = new Vec4F(0, 1.0f, 0, 1);
        private RenderState m_renderState = new RenderState();

        /// <summary>
        /// Constructs a DisplayProxyShape</summary>
        protected DisplayProxyShape()
        {
            // All five bits are inherited from the level until a color setter or an unlit mode
            // removes them in InitRender.
            m_renderState.InheritState =
                RenderMode.Smooth | RenderMode.Wireframe | RenderMode.Lit | RenderMode.SolidColor | RenderMode.WireframeColor;

            // lit by default (primitive-specific code will adjust this if needed)
            m_renderState.RenderMode = RenderMode.Lit;
        }
    }
}
