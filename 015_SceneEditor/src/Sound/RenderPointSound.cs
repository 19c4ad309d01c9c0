/*
 * Builds and draws the editor gizmos for point-sound objects. CanAttach decides which transforms
 * the node allows from its DOM type. For some types it then reads the type's XML annotations into
 * a list of sphere, cube, cone and cylinder shapes, adds two falloff spheres for a plain point
 * sound, and computes a bounding box. Traverse queues a solid face pass, an edge/wire pass, or
 * both, each carrying that box. Render draws the shapes under the node matrix with depth testing
 * off, and skips drawing when the object is hidden or in another editor mode. Bounding box and
 * visibility are forwarded to a game-object IBoundable captured in CanAttach, so CanAttach must
 * run before they are used.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;
using Tao.OpenGl;
using Pridaren.Dom;
using Pridaren.Graphics.OpenGL;
using System.Xml;
using SceneEditor;
using Pridaren.Dom.Editors;
using Pridaren.Graphics;
using Pridaren.Games.Editors;

namespace SceneEditor.Sound
{
    /// <summary>
    /// Shapes are kept in m_shapeList and drawn, resized and bounded as a group. The IBoundable
    /// members and Visible forward to m_boundable.
    /// </summary>
    class RenderPointSound : RenderObject, IBoundable, IVisible
    {
        /// <summary>
        /// Both colours default to white at half alpha. m_wireframeColor is applied to the wire
        /// pass when the incoming mode has no Edge bit, and m_solidColor to every face pass.
        /// </summary>
        Vec4F m_wireframeColor = new Vec4F(1.0f, 1.0f, 1.0f, 0.5f);
        Vec4F m_solidColor = new Vec4F(1.0f, 1.0f, 1.0f, 0.5f);

        /// <summary>
        /// This is the object's own render state, separate from the one the render action passes
        /// in. Traverse reads its Face, Edge and Textured bits.
        /// </summary>
        protected RenderState m_renderState = new RenderState();
        /// <summary>
        /// Assigned at the start of CanAttach. Its TransformationType limits editing, and its
        /// Transform maps the local shape box into the node's frame.
        /// </summary>
        IRenderableNode m_node;
        /// <summary>
        /// Holds the stored box and visibility for this object. BoundingBox, Visible and the
        /// Bind/Unbind calls all go through it.
        /// </summary>
        IBoundable m_boundable;
        List<ISoundRenderShape> m_shapeList = new List<ISoundRenderShape>();

        /// <summary>
        /// PointSound loses rotation. The sphere, cube, cone and cylinder point-sound types lose
        /// rotation and scale, then return false straight after the mode is set, so the shape and
        /// box steps below run only for the other types. Any other type gets no transforms, unless
        /// its parent is a video screen.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            m_node = As<IRenderableNode>() as IRenderableNode;

            if (domObject.Type == PointSound.Type)
            {
                m_node.TransformationType &= ~TransformationTypes.Rotation;
                // Sets the PointSound's VisibleInMode to "Audio Mode", the name Render compares
                // with the editor's current mode.
                domObject.CreateInterface<PointSound>().VisibleInMode = "Audio Mode";
            }
            else if (	domObject.Type == SpherePointSound.Type || 
                        domObject.Type == CubePointSound.Type || 
                        domObject.Type == ConePointSound.Type || 
                        domObject.Type == CylinderPointSound.Type)
            {
                m_node.TransformationType &= ~TransformationTypes.Rotation;
                m_node.TransformationType &= ~TransformationTypes.Scale;
                domObject.CreateInterface<PointSound>().VisibleInMode = "Audio Mode";
                // Returns before m_boundable, the annotation shapes and the bounding box are set
                // up.
                return false;
            }
            else
            {
                // make it so video screens can have selectable sound points attached to it...
                // they will move with the screen when it is moved, so the sound person can
                // determine more or less how much the sound source is meant to emanate from
                // the video screen used for video. this could be used for video screen DLC
                // sound where the sound emotter would come from a separate source
                if (InternalObject.Parent.Type != VideoScreen.Type)
                {
                    // No transformation of any kind stays editable.
                    m_node.TransformationType = 0;
                }
                else
                {
                    // Only translation and uniform scale stay editable.
                    m_node.TransformationType = TransformationTypes.Translation | TransformationTypes.UniformScale;
                }
            }
            
            // The game-object interface is cast to IBoundable. This must run before the box is
            // calculated below, because the BoundingBox setter writes through it.
            m_boundable = As<Pridaren.Games.Editors.IGameObject>() as IBoundable;
            // Each annotation element may add one shape. Element names CreateShapeFromAnnotation
            // does not recognise add nothing.
            foreach (XmlElement element in domObject.Type.Annotation)
            {
                CreateShapeFromAnnotation(element, domObject);
            }

            if (domObject.Type == PointSound.Type)
            {
                // Falloff spheres are sized by the falloff_start and falloff_end values, which the
                // cast requires to be boxed floats. The inner sphere is drawn more opaque (alpha
                // 0.35) than the outer one (0.15).
                m_shapeList.Add(new RenderableSphere("falloff_start", (float)domObject.GetAttribute("falloff_start"), new Vec4F(1.0f, 0.0f, 0.0f, 0.35f)));
                m_shapeList.Add(new RenderableSphere("falloff_end", (float)domObject.GetAttribute("falloff_end"), new Vec4F(1.0f, 0.0f, 0.0f, 0.15f)));
            }
            
            // This must come after the shapes exist, since the box is the union of their boxes.
            BoundingBox = CalculateBoundingBox();

            return true;
        }

        /// <summary>
        /// Maps one annotation element to a shape by its element name. Values of the *_attribute
        /// and extent_* attributes are names of DOM attributes, whose float values size the shape.
        /// "colour" is a space-separated list of 3 or 4 floats. Attributes are handled in document
        /// order, and unknown ones are skipped.
        /// </summary>
        private void CreateShapeFromAnnotation(XmlElement annotation, DomObject domObject)
        {
            switch (annotation.Name)
            {
                case("sceneeditor.sound.rendersphere"):
                    float radius = 0.0f;
                    // The colour starts as opaque black, so a three-value colour keeps alpha 1.
                    // For example, "1 0.5 0" gives (1, 0.5, 0, 1).
                    Vec4F colour = new Vec4F(0.0f, 0.0f,0.0f, 1.0f);

                    foreach (XmlAttribute attribute in annotation.Attributes)
                        switch(attribute.Name)
                        {
                            case("radius_attribute"):
                                // The name goes into the AttributeName property rather than a
                                // local. The radius is looked up through it after the loop, so
                                // each rendersphere annotation overwrites the value left by the
                                // previous one.
                                AttributeName = attribute.Value;
                                
                                break;
                            case("colour"):
                                string colourString = attribute.Value;
                                string[] colourStrings = colourString.Split(' ');
                                if (colourStrings.Length != 4 && colourStrings.Length != 3)
                                {
                                    // A count other than 3 or 4 throws a plain Exception, which
                                    // propagates out of CanAttach.
                                    throw (new Exception());
                                }
                                for (int i = 0; i < colourStrings.Length; ++i) 
                                {
                                    float v;
                                    // TryParse uses the current culture and sets v to 0 on
                                    // failure, so a bad token becomes a 0 component rather than an
                                    // error.
                                    float.TryParse(colourStrings[i], out v);
                                    colour[i] = v;
                                }
                                break;
                        }

                    // The attribute named by AttributeName must hold a boxed float, or the cast
                    // throws.
                    radius = (float)domObject.GetAttribute(AttributeName);
                    m_shapeList.Add(new RenderableSphere(AttributeName, radius, colour));

                    break;

                case("sceneeditor.sound.rendercube"):
                    // Indexes 0, 1 and 2 are x, y and z. An axis the annotation does not name
                    // keeps a null name and size 0.
                    float[] extents = new float[3];
                    string[] extentStrings = new string[3];
                    Vec4F cubeColour = new Vec4F();

                    foreach (XmlAttribute attribute in annotation.Attributes)
                        switch (attribute.Name)
                        {
                            case ("extent_x"):
                                extentStrings[0] = attribute.Value.ToString();
                                extents[0] = (float)domObject.GetAttribute(attribute.Value);
                                break;

                            case ("extent_y"):
                                extentStrings[1] = attribute.Value.ToString();
                                extents[1] = (float)domObject.GetAttribute(attribute.Value);
                                break;

                            case ("extent_z"):
                                extentStrings[2] = attribute.Value.ToString();
                                extents[2] = (float)domObject.GetAttribute(attribute.Value);
                                break;

                            case("colour"):
                                cubeColour = ParseColour(attribute);
                                break;
                        }
                    // Each axis is passed as a pair: the DOM attribute name and its current value.
                    m_shapeList.Add(new RenderableCube(extentStrings[0], extents[0], extentStrings[1], extents[1], extentStrings[2], extents[2], cubeColour));


                    break;


                case ("sceneeditor.sound.rendercone"):
                    // Defaults used when the annotation omits an attribute: an empty name and size
                    // 1.
                    string lengthString = "";
                    string angleString = "";
                    float length = 1.0f;
                    float angle = 1.0f;
                    Vec4F coneColour = new Vec4F();
                    foreach (XmlAttribute attribute in annotation.Attributes)
                        switch(attribute.Name)
                        {
                            case("length_attribute"):
                                lengthString = attribute.Value.ToString();
                                length = (float)domObject.GetAttribute(attribute.Value);
                                break;
                            case("angle_attribute"):
                                angleString = attribute.Value.ToString();
                                angle = (float)domObject.GetAttribute(attribute.Value);
                                break;
                            case ("colour"):
                                coneColour = ParseColour(attribute);
                                break;
                        }
                    // The cone gets both attribute names alongside their values.
                    m_shapeList.Add(new RenderableCone(lengthString, length, angleString, angle, coneColour));
    
                    break;

                case ("sceneeditor.sound.rendercylinder"):
                    string heightString = "";
                    string cylRadiusString = "";
                    // If height_attribute or radius_attribute is absent, that dimension stays 1
                    // with an empty name.
                    float height = 1.0f;
                    float cylRadius = 1.0f;
                    Vec4F cylinderColour = new Vec4F();
                    foreach (XmlAttribute attribute in annotation.Attributes)
                        switch (attribute.Name)
                        {
                            case ("height_attribute"):
                                heightString = attribute.Value.ToString();
                                height = (float)domObject.GetAttribute(attribute.Value);
                                break;
                            case ("radius_attribute"):
                                cylRadiusString = attribute.Value.ToString();
                                cylRadius = (float)domObject.GetAttribute(attribute.Value);
                                break;
                            case ("colour"):
                                cylinderColour = ParseColour(attribute);
                                break;
                        }
                    m_shapeList.Add(new RenderableCylinder(heightString, height, cylRadiusString, cylRadius, cylinderColour));
 
                    break;
            }
        }

        /// <summary>
        /// Uses the same rules as the inline sphere colour parse, but starts from new Vec4F(). With
        /// three values, the fourth component keeps whatever that constructor sets.
        /// </summary>
        private Vec4F ParseColour(XmlAttribute attribute)
        {
            Vec4F result = new Vec4F();
            string colourString = attribute.Value;
            string[] colourStrings = colourString.Split(' ');
            if (colourStrings.Length != 4 && colourStrings.Length != 3)
            {
                throw (new Exception());
            }
            for (int i = 0; i < colourStrings.Length; ++i)
            {
                float v;
                float.TryParse(colourStrings[i], out v);
                result[i] = v;
            }
            return result;
        }
        
        /// <summary>
        /// Queues draw requests instead of drawing. A face pass is queued when the incoming mode
        /// has Face. An edge pass is queued when the incoming mode has Edge, or when this object's
        /// own RenderState has Edge. Each pass gets its own copy of the incoming state, so the
        /// changes made here do not reach other objects.
        /// </summary>
        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            RenderState originalState = renderAction.RenderState;

            bool needFaceRender = (originalState.RenderMode & RenderMode.Face) != 0;
            bool needEdgeRender = (originalState.RenderMode & RenderMode.Edge) != 0;

            // These two flags read this object's own RenderState, not the incoming one. Between
            // them they are true whenever the own state has Edge, whatever its Face bit is.
            bool needEdgeWirerRender = (RenderState.RenderMode & RenderMode.Face) != 0 && (RenderState.RenderMode & RenderMode.Edge) != 0;
            bool needVertexWireRender = (RenderState.RenderMode & RenderMode.Face) == 0 && (RenderState.RenderMode & RenderMode.Edge) != 0;

            if (needFaceRender)
            {
                // build render state to use
                RenderState state = new RenderState(originalState);
                // The face pass must not also draw edges, vertices or wire.
                state.RenderMode &= ~(RenderMode.Edge | RenderMode.Vertex | RenderMode.Wire);
                // Textured stays on only when both the incoming state and this object's own state
                // have it.
                if ((RenderState.RenderMode & RenderMode.Textured) == 0)
                    state.RenderMode &= ~RenderMode.Textured;
                state.RenderMode |= RenderMode.Smooth | RenderMode.Solid;
                state.SolidColor = m_solidColor;
                
                TraverseNode traverseNode = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, state);
                traverseNode.WorldSpaceBoundingBox = BoundingBox;
                traverseList.Add(traverseNode);
            }

            if (needEdgeRender || needEdgeWirerRender || needVertexWireRender)
            {
                // build render state to use
                RenderState state = new RenderState(originalState);
                // The edge pass drops every face-related bit so that only lines are drawn.
                state.RenderMode &= ~(RenderMode.Face | RenderMode.Vertex | RenderMode.Textured | RenderMode.Lit | RenderMode.Smooth);

                // When the incoming mode already asks for edges, its wire colour is kept.
                // Otherwise Edge|Wire is forced with this object's colour. Example: incoming Face
                // only and own Face|Edge gives a solid pass plus a half-alpha white wire pass.
                if (!needEdgeRender)
                {
                    state.RenderMode |= RenderMode.Edge | RenderMode.Wire;
                    state.WireframeColor = m_wireframeColor;
                }

                TraverseNode traverseNode = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, state);
                traverseNode.WorldSpaceBoundingBox = BoundingBox;
                traverseList.Add(traverseNode);
            }

            return renderAction.TraverseState;
        }

        
        /// <summary>
        /// Draws nothing when Visible is false, or when the object exposes IVisibleInMode and its
        /// mode differs from the editor's current mode name. Otherwise each shape is drawn in node
        /// space, over scene geometry regardless of depth.
        /// </summary>
        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            if (!Visible)
            {
                return;
            }

            IVisibleInMode visibleInMode = As<IVisibleInMode>();
            if (visibleInMode != null && visibleInMode.VisibleInMode != LevelEditorApplication.Plugins.GetPlugin<SceneEditor.Modes.SceneEditorModePlugin>().CurrentMode.Name)
            {
                return;
            }
             
            // Records the previous depth-test state, so depth testing is re-enabled only if this
            // method turned it off.
            int depthStatus = Gl.glIsEnabled(Gl.GL_DEPTH_TEST);
            if (depthStatus == Gl.GL_TRUE)
                Gl.glDisable(Gl.GL_DEPTH_TEST);                
            
            Matrix4F matrix = action.TopMatrix;
            
            // Push and pop keep the node matrix from affecting GL drawing after this object.
            Gl.glPushMatrix();
                        Gl.glMultMatrixf(matrix.M);
            foreach (ISoundRenderShape shape in m_shapeList)
            {
                shape.Render();
            }
               
            Gl.glPopMatrix();

            if (depthStatus == Gl.GL_TRUE)
                Gl.glEnable(Gl.GL_DEPTH_TEST);
        }

        /// <summary>
        /// Shapes receive the change first, so their sizes are up to date before the box is rebuilt
        /// from them. The base handler runs last.
        /// </summary>
        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            foreach (ISoundRenderShape shape in m_shapeList)
                shape.OnAttributeChanged(e);

            BoundingBox = CalculateBoundingBox();
            base.OnAttributeChanged(e);
        }

        // from IBoundable interface
        public void BindBoundingBox(IList<DomObject> constraint)
        {
            m_boundable.BindBoundingBox(constraint);
        }

        
        // from IBoundable interface
        public void BindInputDataSet(IList<DomObject> constraint)
        {
            m_boundable.BindInputDataSet(constraint);
        }


        // from IBoundable interface
        public Box BoundingBox
        {
            get
            {
                return m_boundable.BoundingBox;
            }
            set
            {
                m_boundable.BoundingBox = value;
            }
        }

        // from IBoundable interface
        public Box CalculateBoundingBox()
        {
            // Starts from an empty box. For the sphere, cube, cone and cylinder point-sound types
            // it first folds in the emitter child's box, computed by that child's own
            // RenderPointSound. It then unions every shape's box and transforms the result by this
            // node's transform.
            Box box = new Box();

            if(InternalObject.Type == SpherePointSound.Type ||
                InternalObject.Type == CubePointSound.Type ||
                InternalObject.Type == ConePointSound.Type ||
                InternalObject.Type == CylinderPointSound.Type)
            {
                // Without an emitter child, only this object's shapes contribute.
                DomObject emitter = InternalObject.GetChild("emitter");
                if(emitter != null)
                {
                    RenderPointSound renderPointSound = emitter.CreateInterface<RenderPointSound>();
                    box.Extend(renderPointSound.CalculateBoundingBox());
                }
            } 

            foreach (ISoundRenderShape shape in ShapeList)
            {
                box.Extend(shape.GetBoundingBox());
            }

            // Shape boxes are in local space, and this transform carries their union into the
            // node's frame.
            box.Transform(m_node.Transform);

            return box;
        }


        // from IBoundable interface
        public void UnbindBoundingBox(IList<DomObject> constraint)
        {
            m_boundable.UnbindBoundingBox(constraint);
        }
        
        /// <summary>
        /// The visibility flag lives on the game object, and Render checks it before anything else.
        /// </summary>
        public bool Visible
        {
            get
            {
                return m_boundable.Visible;
            }
            set
            {
                m_boundable.Visible = value;
            }
        }

        /// <summary>
        /// Returns the list field itself, the same list CalculateBoundingBox and Render iterate.
        /// </summary>
        public List<ISoundRenderShape> ShapeList
        {
            get
            {
                return m_shapeList;
            }
        }

        float m_radius;
        public float Radius
        {
            get
            {
                return m_radius;
            }
            set
            {
                m_radius = value;
            }
        }

        string m_attributeName;
        /// <summary>
        /// Written from a rendersphere annotation's radius_attribute, and read immediately
        /// afterwards to fetch the radius.
        /// </summary>
        public string AttributeName
        {
            get
            {
                return m_attributeName;
            }
            set
            {
                m_attributeName = value;
            }
        }
        /// <summary>
        /// A new value takes effect in the face passes queued by later Traverse calls.
        /// </summary>
        public Vec4F SolidColor
        {
            get
            {
                return m_solidColor;
            }
            set
            {
                m_solidColor = value;
            }
        }

        /// <summary>
        /// Traverse's extra wire pass and its texturing choice depend on this state's bits.
        /// </summary>
        public RenderState RenderState
        {
            get
            {
                return m_renderState;
            }
        }  

    }
}
