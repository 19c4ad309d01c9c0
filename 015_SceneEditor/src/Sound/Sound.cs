/*
 * Builds the sound side of a scene editor, in two parts. BankTreeAdaptor keeps a tree whose
 * top-level branches are the "ScreamBank", "ShoutCast" and "MP3" categories. It fills them from
 * loaded bank files and assets, styles each node by its depth and parent, and checks each bank
 * against the SoundBank objects in the bound GameDocument. The PointSound family wraps scene DOM
 * objects: the shaped subclasses create their single emitter child on demand, and sound_type is
 * kept in step whenever the sound attribute changes. The Renderable* shapes draw OpenGL volumes
 * and report bounding boxes, keeping their sizes current as named float attributes change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SceneInterfaces.Sound.SCREAM;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Models;
using Pridaren.VectorMath;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using SceneInterfaces;
using Tao.OpenGl;
using Pridaren.Graphics.OpenGL;
using SceneEditor.Internal;
using Pridaren.Games.Editors;

namespace SceneEditor.Sound
{
    /// <summary>
    /// Presents the sound tree to a generic tree control. Bind must be called before any path that
    /// reaches IsSoundBankReferenced, because that method reads m_gameDocument.
    /// </summary>
    public class BankTreeAdaptor : ITreeAdaptor<TreeNode>
    {
        /// <summary>
        /// Invisible parent of every category branch; GetInfo gives it no label, and its direct
        /// children are treated as categories.
        /// </summary>
        private TreeNode m_root;
        private GameDocument m_gameDocument;

        /// <summary>The tree control's own image list is used (bank, sound, mp3, ...)</summary>
        public ImageList Images { get { return null; } }

        /// <summary>
        /// Category names that GetInfo and GetRootType recognise as top-level branches; any other
        /// root child is handled like a bank.
        /// </summary>
        private string[] m_rootLevelTitles = { "ScreamBank", "ShoutCast", "MP3" };

        public BankTreeAdaptor()
        {
            m_root = new TreeNode("root");
        }

        public void Bind(GameDocument document)
        {
            m_gameDocument = document;
        }

        /// <summary>
        /// Creates the ScreamBank branch on first use, then loads the file and adds one node per
        /// non-hidden sound under a new bank node. The branch is created before the load, so if
        /// Load throws a SystemException the branch can remain empty and only a message box is
        /// shown.
        /// </summary>
        public void AddBank(string name, string filename)
        {
            try
            {
                // Screambank branch
                string fileType = "ScreamBank";
                if (m_root.Nodes[fileType] == null)
                {
                    TreeNode nodeScreambank = new TreeNode(fileType);
                    nodeScreambank.Name = fileType;
                    m_root.GetNodeCount(false);
                    m_root.Nodes.Add(nodeScreambank);
                }

                IBank bank = SCREAM.CreateBank();

                bank.Load(filename);

                // Name is set so that lookups by key through Nodes[name] find the bank in
                // RemoveBank, GetBank and IsSoundBankReferenced.
                TreeNode newNode = new TreeNode(name);
                newNode.Name = name;

                foreach (ISound sound in bank.Sounds)
                {
                    if (sound.Hidden == false)
                    {
                        // Sound nodes are added by text only, so their Name stays empty and only
                        // Text identifies them, as BranchContainsValue uses.
                        newNode.Nodes.Add(sound.Name);
                    }
                }

                m_root.GetNodeCount(false);
                m_root.Nodes[fileType].Nodes.Add(newNode);
            }
            catch (SystemException e)
            {
                MessageBox.Show("Error loading SoundBank: " + e.Message);
            }
        }

        /// <summary>
        /// Indexes the ScreamBank branch with no null check, so at least one bank must have been
        /// added before calling this.
        /// </summary>
        public void RemoveBank(string name)
        {
            string fileType = "ScreamBank";
            TreeNode nodeToRemove = m_root.Nodes[fileType].Nodes[name];
            m_root.Nodes[fileType].Nodes.Remove(nodeToRemove);
        }

        /// <summary>
        /// Returns null both when no ScreamBank branch exists yet and when the branch has no bank
        /// with that key.
        /// </summary>
        public TreeNode GetBank(string name)
        {
            string fileType = "ScreamBank";

            if (m_root.Nodes[fileType] != null)
            {
                return m_root.Nodes[fileType].Nodes[name];
            }

            return null;
        }

        /// <summary>
        /// Creates the category branch on demand, then appends the asset node. Each insertion
        /// raises ItemInserted with the child count taken before the add, which is the new node's
        /// position: a category already holding 3 nodes reports index 3.
        /// </summary>
        public void AddAsset(string category, Asset asset)
        {
            if (m_root.Nodes[category] == null)
            {
                TreeNode nodeCategory = new TreeNode(category);
                nodeCategory.Name = category;
                int indexCategory = m_root.GetNodeCount(false);

                m_root.Nodes.Add(nodeCategory);

                if (m_itemInserted != null)
                {
                    m_itemInserted(this, new ItemInsertedEventArgs<TreeNode>(indexCategory, nodeCategory));
                }
            }

            TreeNode nodeToAdd = new TreeNode(asset.Name);
            nodeToAdd.Name = asset.Name;

            int index = m_root.Nodes[category].GetNodeCount(false);
            m_root.Nodes[category].Nodes.Add(nodeToAdd);

            if (m_itemInserted != null)
            {
                m_itemInserted(this, new ItemInsertedEventArgs<TreeNode>(index, nodeToAdd));
            }
        }

        public void RemoveAsset(string category, Asset asset)
        {
            TreeNode nodeToRemove = m_root.Nodes[category].Nodes[asset.Name];
            m_root.Nodes.Remove(nodeToRemove);
        }

        /// <summary>
        /// Returns the category of the first root branch holding a node whose text equals value, or
        /// null if none does. Root children that are not one of the three titles are skipped even
        /// when they match.
        /// </summary>
        public string GetRootType(string value)
        {
            foreach (TreeNode node in Root.Nodes)
            {
                if (BranchContainsValue(value,node) && m_rootLevelTitles.Contains(node.Text))
                {
                    return node.Text;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search that also matches the starting node itself, so a category title
        /// passed as value returns that category.
        /// </summary>
        private bool BranchContainsValue(string value, TreeNode node)
        {
            foreach(TreeNode childNode in node.Nodes)
            {
                if (BranchContainsValue(value, childNode))
                {
                    return true;
                }   
            }
            if (node.Text == value)
            {
                return true;
            }
            return false;
        }

        public string[] RootLevelTitles
        {
            get { return m_rootLevelTitles; }
        }

        public void Clear()
        {
            m_root.Nodes.Clear();
        }

        #region IEditorModel<TreeNode> Members

        /// <summary>
        /// Starts a move drag for the first path in items only and returns at once; an empty
        /// collection starts no drag.
        /// </summary>
        public void DoDragDrop(ICollection<Pridaren.Collections.Path<TreeNode>> items, Control control)
        {
            foreach (Pridaren.Collections.Path<TreeNode> item in items)
            {
                control.DoDragDrop(item, DragDropEffects.Move);
                return;
            }
        }

        /// <summary>
        /// Copies the children into a new list, so callers iterate a snapshot rather than the live
        /// node collection.
        /// </summary>
        public IEnumerable<TreeNode> GetChildren(TreeNode parent)
        {

            ICollection<TreeNode> childList = new List<TreeNode>();
            foreach (TreeNode node in parent.Nodes)
            {
                childList.Add(node);
            }
            return childList;
        }

        /// <summary>
        /// Chooses label, icon, leaf flag and font by depth. Under root, a category title gets its
        /// category icon and any other node gets the bank icon, in italics if unreferenced. One
        /// level down, MP3 and ShoutCast children are leaves, while ScreamBank children are banks
        /// that can expand. Deeper nodes are sounds that turn italic with the invalid icon when
        /// their parent bank is unreferenced.
        /// </summary>
        public void GetInfo(TreeNode item, ItemInfo info)
        {
            if (item == m_root)
            {
                return;
            }
            info.Label = item.Text;

            if (item.Parent == m_root)
            {
                if (m_rootLevelTitles.Contains(item.Text))
                {
                    switch (item.Text)
                    {
                        case "MP3":
                            info.ImageIndex = info.ImageList.Images.IndexOfKey("mp3");
                            break;
                        case "ShoutCast":
                            info.ImageIndex = info.ImageList.Images.IndexOfKey("shoutcast");
                            break;
                        case "ScreamBank":
                            info.ImageIndex = info.ImageList.Images.IndexOfKey("bank");
                            break;
                    }
                }
                else
                {
                    info.ImageIndex = info.ImageList.Images.IndexOfKey("bank");
                    if (!IsSoundBankReferenced(item))
                    {
                        info.FontStyle = FontStyle.Italic;
                    }
                }
            }
            else
            {
                // Compares the parent's Name rather than its Text; both hold the same string for
                // categories, because AddBank and AddAsset set both.
                if (m_rootLevelTitles.Contains(item.Parent.Name))
                {
                    switch (item.Parent.Name)
                    {
                        case "MP3":
                            info.ImageIndex = info.ImageList.Images.IndexOfKey("mp3");
                            info.IsLeaf = true;
                            break;
                        case "ShoutCast":
                            info.ImageIndex = info.ImageList.Images.IndexOfKey("shoutcast");
                            info.IsLeaf = true;
                            break;
                        case "ScreamBank":
                            info.ImageIndex = info.ImageList.Images.IndexOfKey("bank");
                            break;
                    }
                }
                else 
                {
                    info.ImageIndex = info.ImageList.Images.IndexOfKey("sound");
                    info.IsLeaf = true;
                    if (!IsSoundBankReferenced(item.Parent))
                    {
                        info.FontStyle = FontStyle.Italic;
                        info.ImageIndex = info.ImageList.Images.IndexOfKey("invalid");
                    }
                    
                }              
            }
        }

        #endregion

        #region ITreeAdaptor<TreeNode> Members

        public TreeNode Root
        {
            get { return m_root; }
        }

        #endregion

        #region ISpecificEditorModel<TreeNode> Members

        /// <summary>
        /// Backing delegates for the events; of these, this class raises only m_itemInserted (in
        /// AddAsset) and m_reloaded (in OnReloaded).
        /// </summary>
        private EventHandler<ItemChangedEventArgs<TreeNode>> m_itemChanged;

        public event EventHandler<ItemChangedEventArgs<TreeNode>> ItemChanged
        {
            add { m_itemChanged += value; }
            remove { m_itemChanged -= value; }
        }

        private EventHandler<ItemInsertedEventArgs<TreeNode>> m_itemInserted;

        public event EventHandler<ItemInsertedEventArgs<TreeNode>> ItemInserted
        {
            add { m_itemInserted += value; }
            remove { m_itemInserted -= value; }
        }

        private EventHandler<ItemRemovedEventArgs<TreeNode>> m_itemRemoved;

        public event EventHandler<ItemRemovedEventArgs<TreeNode>> ItemRemoved
        {
            add { m_itemRemoved += value; }
            remove { m_itemRemoved -= value; }
        }

        private EventHandler m_reloaded;

        /// <summary>
        /// Event raised when the <see cref="Asset"/> has been reloaded.
        /// </summary>
        public event EventHandler Reloaded
        {
            add { m_reloaded += value; }
            remove { m_reloaded -= value; }
        }

        public void OnReloaded()
        {
            // Copying the delegate first keeps the null check and the call on the same handler
            // list, even if a subscriber is removed in between.
            EventHandler handler = m_reloaded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// A bank counts as referenced when any SoundBank object in the master collection has a
        /// file child whose ref attribute, with leading '#' removed, equals the node's Name; for
        /// example "#ambience" matches a bank node named "ambience".
        /// </summary>
        public bool IsSoundBankReferenced(TreeNode node)
        {
            ICollection<DomObject> soundBanks = m_gameDocument.MasterCollection.FindType(SoundBank.Type);
            foreach (DomObject soundBankDom in soundBanks)
            {
                DomObject file = soundBankDom.GetChild("file");
                if (file != null)
                {
                    string fileRef = file.GetAttribute("ref").ToString().TrimStart('#');
                    if (fileRef == node.Name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }


    /// <summary>
    /// Scene object for a positional sound with falloff range attributes. It exposes no children,
    /// throws when a child is removed, and refuses deletion of emitter children through
    /// CanDeleteChild.
    /// </summary>
    public class PointSound : DomObjectInterface, IHierarchical, IVisibleInMode, SceneEditor.Internal.IProtectedChildren
    {
        [DomComplexType("pointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomComplexType Type;

        [DomMetaAttribute("falloff_start", "pointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute FallOffStart;
        [DomMetaAttribute("falloff_end", "pointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaAttribute FallOffEnd;

        [DomMetaElement("default_emitter", "pointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaElement Emitter;

        private string m_visibleInMode;

        /// <summary>
        /// Resets the mode string on attach; the shaped subclasses override this with empty bodies
        /// and do not call base, so for them the field stays null until VisibleInMode is set.
        /// </summary>
        protected override void OnAfterAttach()
        {
            m_visibleInMode = "";
        }

        public override IEnumerable<DomObject> GetChildren()
        {
            return new DomObject[] { };
        }

        /// <summary>
        /// Whenever the sound attribute changes, looks up its category through the BankLister
        /// plugin and stores it as sound_type; a null new value clears sound_type to null.
        /// </summary>
        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            if (e.MetaAttribute.Name == "sound")
            {
                BankLister bankLister = (LevelEditorApplication.Plugins.GetPlugin<BankLister>());
                string soundType = e.NewValue != null ? bankLister.GetRootType(e.NewValue.ToString()) : null;
                InternalObject.SetAttribute("sound_type", soundType);
            }

            base.OnAttributeChanged(e);
        }

        protected override void OnChildRemoved(ChildEventArgs e)
        {
            throw new InvalidOperationException("Cannot delete child from Point Sound");
        }

        #region IVisibleInMode Members

        public string VisibleInMode
        {
            get
            {
                return m_visibleInMode;
            }
            set
            {
                m_visibleInMode = value;
            }
        }


        #endregion

        #region IProtectedChildren Members

        public bool CanDeleteChild(DomObject child)
        {
            if (SoundEmitter.Type.IsAssignableFrom(child.Type))
            {
                return false;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Cone-shaped point sound; its static Type and Emitter hide the base fields, so Emitter here
    /// names the cone's own emitter element.
    /// </summary>
    public class ConePointSound : PointSound
    {
        [DomComplexType("conePointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomComplexType Type;

        [DomMetaElement("emitter", "conePointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaElement Emitter;

        protected override void OnAfterAttach()
        {

        }

        /// <summary>
        /// Creates the emitter child on first call and names it "Emitter" only while its name is
        /// still at the default, so a user's rename is kept.
        /// </summary>
        public override IEnumerable<DomObject> GetChildren()
        {
            DomObject defaultEmitter = InternalObject.GetOrCreateChild(Emitter);
            defaultEmitter.SetAttributeIfDefault(defaultEmitter.Type.GetAttribute("name"), "Emitter");

            return new DomObject[] { defaultEmitter };
        }
    }

    public class CubePointSound : PointSound
    {
        [DomComplexType("cubePointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomComplexType Type;

        [DomMetaElement("emitter", "cubePointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaElement Emitter;

        protected override void OnAfterAttach()
        {

        }

        public override IEnumerable<DomObject> GetChildren()
        {
            DomObject defaultEmitter = InternalObject.GetOrCreateChild(Emitter);
            defaultEmitter.SetAttributeIfDefault(defaultEmitter.Type.GetAttribute("name"), "Emitter");

            return new DomObject[] { defaultEmitter };
        }
    }

    public class CylinderPointSound : PointSound
    {
        [DomComplexType("cylinderPointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomComplexType Type;

        [DomMetaElement("emitter", "cylinderPointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaElement Emitter;

        protected override void OnAfterAttach()
        {

        }

        /// <summary>
        /// Besides naming the emitter, turns the node -pi/2 radians about X, but only while the
        /// emitter name is still default. After the first call the name is set, so later calls
        /// leave a rotation the user has changed untouched.
        /// </summary>
        public override IEnumerable<DomObject> GetChildren()
        {
            DomObject defaultEmitter = InternalObject.GetOrCreateChild(Emitter);
            DomMetaAttribute nameAttribute = defaultEmitter.Type.GetAttribute("name");
            if (defaultEmitter.IsAttributeSetToDefault(nameAttribute))
            {
                defaultEmitter.SetAttributeIfDefault(defaultEmitter.Type.GetAttribute("name"), "Emitter");

                Pridaren.Games.Viewers.IRenderableNode render = this.InternalObject.CreateInterface<Pridaren.Games.Viewers.IRenderableNode>();
                render.Rotation = new Vec3F(-(float)Math.PI/2.0f, 0, 0);
            }
            return new DomObject[] { defaultEmitter };
        }
    }

    /// <summary>
    /// Solid sphere whose radius follows one named float attribute.
    /// </summary>
    class RenderableSphere : ISoundRenderShape
    {
        private string m_name;
        private float m_radius;
        private Vec4F m_colour;

        public void Render()
        {
            Gl.glColor4d(Colour.X, Colour.Y, Colour.Z, Colour.W);
            Util3D.DrawSphere(Radius, 12, 12, Util3D.RenderStyle.Solid);
        }

        public void OnAttributeChanged(AttributeEventArgs e)
        {
            if (e.MetaAttribute.Name == AttributeName)
            {
                // The unboxing cast requires the new value to be a boxed float; any other type
                // throws InvalidCastException.
                Radius = (float)e.NewValue;
            }
        }

        /// <summary>
        /// Centred cube of side 2*Radius; radius 3 gives (-3,-3,-3) to (3,3,3).
        /// </summary>
        public Box GetBoundingBox()
        {
            return new Box(new Vec3F(-Radius, -Radius, -Radius), new Vec3F(Radius, Radius, Radius));
        }		

        public RenderableSphere(string name, float radius, Vec4F colour)
        {
            AttributeName = name;
            Radius = radius;
            Colour = colour;
        }

        public string AttributeName
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public float Radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        public Vec4F Colour
        {
            get { return m_colour; }
            set { m_colour = value; }
        }
    }

    /// <summary>
    /// Box volume drawn as a unit cube scaled by three extents, each tracked from its own attribute
    /// name.
    /// </summary>
    class RenderableCube : ISoundRenderShape
    {
        private string[] m_attributeName = new string[3];
        private float[] m_extents = new float[3];
        private Vec4F m_colour = new Vec4F();

        public RenderableCube(string nameX, float x, string nameY, float y, string nameZ, float z, Vec4F colour)
        {
            m_extents[0] = x;
            m_extents[1] = y;
            m_extents[2] = z;
            m_attributeName[0] = nameX;
            m_attributeName[1] = nameY;
            m_attributeName[2] = nameZ;
            m_colour = colour;
        }

        public void Render()
        {
            Gl.glColor4d(m_colour.X, m_colour.Y, m_colour.Z, m_colour.W);
            Matrix4F scaleMatrix = new Matrix4F();
            scaleMatrix.Scale(new Vec3F(m_extents[0], m_extents[1], m_extents[2]));
            // Push and pop keep the scale out of the caller's modelview matrix.
            Gl.glPushMatrix();
            Gl.glMultMatrixf(scaleMatrix.M);
            Util3D.DrawCube(1.0f, Util3D.RenderStyle.Solid);
            Gl.glPopMatrix();
        }

        /// <summary>
        /// Names are tested in X, Y, Z order, so if two axes share an attribute name only the first
        /// of them is updated.
        /// </summary>
        public void OnAttributeChanged(AttributeEventArgs e)
        {
            if (e.MetaAttribute.Name == m_attributeName[0])
            {
                m_extents[0] = (float)e.NewValue;
            }
            else if (e.MetaAttribute.Name == m_attributeName[1])
            {
                m_extents[1] = (float)e.NewValue;
            }
            else if (e.MetaAttribute.Name == m_attributeName[2])
            {
                m_extents[2] = (float)e.NewValue;
            }
        }

        /// <summary>
        /// Treats each extent as a full side length centred on the origin; extents 4, 2, 6 give
        /// (-2,-1,-3) to (2,1,3).
        /// </summary>
        public Box GetBoundingBox()
        {
            return new Box(new Vec3F(-m_extents[0]*0.5f, -m_extents[1]*0.5f, -m_extents[2]*0.5f), new Vec3F(m_extents[0]*0.5f, m_extents[1]*0.5f, m_extents[2]*0.5f));
        }
    }

    /// <summary>
    /// Cone whose length and half-angle in degrees each follow a named attribute, with the base
    /// radius derived from both.
    /// </summary>
    public class RenderableCone : ISoundRenderShape
    {
        float m_length;
        float m_angle;
        float m_baseRadius;
        string m_lengthAttribute;
        string m_angleAttribute;
        private Vec4F m_colour = new Vec4F();

        public RenderableCone(string lengthAttributeName, float length, string angleAttributeName, float angle, Vec4F colour)
        {
            m_lengthAttribute = lengthAttributeName;
            m_angleAttribute = angleAttributeName;
            m_length = length;
            m_angle = angle;
            // Base radius is length times tan(angle); length 10 and angle 45 give radius 10, and
            // angle 0 gives a line.
            m_baseRadius = m_length * ((float)Math.Tan(m_angle * Math.PI/180));
            m_colour = colour;
        }

        public void Render()
        {
            Gl.glColor4d(m_colour.X, m_colour.Y, m_colour.Z, m_colour.W);
            Gl.glPushMatrix();

            // Shifts the cone back by its length so that it spans z from -length to 0, matching
            // GetBoundingBox.
            Matrix4F translateMtx = Matrix4F.CreateTranslation(new Vec3F(0, 0, -m_length));
            Gl.glMultMatrixf(translateMtx.M);
            // Culling is turned off so the inside of the cone is visible, then turned on again
            // whatever it was before.
            Gl.glDisable(Gl.GL_CULL_FACE);
            Util3D.DrawCone(m_baseRadius, m_length, 20, 1, Util3D.RenderStyle.Solid);
            Gl.glEnable(Gl.GL_CULL_FACE);

            Gl.glPopMatrix();
        }

        /// <summary>
        /// The radius is recomputed on either change, since it depends on both length and angle.
        /// </summary>
        public void OnAttributeChanged(AttributeEventArgs e)
        {
            if (e.MetaAttribute.Name == m_lengthAttribute)
            {
                m_length = (float)e.NewValue;
                m_baseRadius = m_length * ((float)Math.Tan(m_angle * Math.PI/180));
            }
            else if (e.MetaAttribute.Name == m_angleAttribute)
            {
                m_angle = (float)e.NewValue;
                m_baseRadius = m_length * ((float)Math.Tan(m_angle * Math.PI/180));
            }
        }

        public Box GetBoundingBox()
        {
            // The bounding box will not include the angle as it grows. 
            // Only calculated for when pointing down (z from -length up to 0, as drawn).
            return new Box(new Vec3F(-m_baseRadius, -m_baseRadius, -m_length), new Vec3F(m_baseRadius, m_baseRadius, 0));
        }
    }

    /// <summary>
    /// Cylinder whose height and radius each follow a named float attribute.
    /// </summary>
    public class RenderableCylinder : ISoundRenderShape
    {
        float m_height;
        float m_radius;
        string m_heightAttribute;
        string m_radiusAttribute;
        Vec4F m_colour;

        public RenderableCylinder(string heightAttribute, float height, string radiusAttribute, float radius, Vec4F colour)
        {
            m_height = height;
            m_heightAttribute = heightAttribute;
            m_radius = radius;
            m_radiusAttribute = radiusAttribute;
            m_colour = colour;
        }

        public void Render()
        {
            Gl.glColor4d(m_colour.X, m_colour.Y, m_colour.Z, m_colour.W);
            Util3D.DrawCylinder(m_radius, m_height, 20, 1, Util3D.RenderStyle.Solid);
        }

        public void OnAttributeChanged(AttributeEventArgs e)
        {
            if (e.MetaAttribute.Name == m_heightAttribute)
            {
                m_height = (float)e.NewValue;
            }
            else if (e.MetaAttribute.Name == m_radiusAttribute)
            {
                m_radius = (float)e.NewValue;
            }
        }

        /// <summary>
        /// Spans z from 0 to height on the assumption that the drawn cylinder starts at the origin;
        /// radius 2 and height 5 give (-2,-2,0) to (2,2,5).
        /// </summary>
        public Box GetBoundingBox()
        {
            return new Box(new Vec3F(-m_radius, -m_radius, 0), new Vec3F(m_radius, m_radius, m_height));
        }
	
    }
}
