/*
 * Instance stands for a scene that is referenced by name through its "target" attribute rather
 * than holding the scene's contents itself. GetChildren climbs from the parent to the first
 * ancestor that yields a World, then collects that named scene's "node" and "mesh" children. The
 * bounding box is built from those children and cached in m_box until it is cleared. Visibility is
 * a local flag. InitMetadata must run before Name or GetInfo are used, because both read the
 * static attribute handle.
 */
using System;
using System.Collections.Generic;

using Sce.Atf;
using Sce.Atf.Applications;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games;
using Pridaren.Games.Viewers;
using Pridaren.Editors.Models;
using Pridaren.Editors.Services;

namespace Pridaren.Velvabex
{
    /// <summary>
    /// Instance of a named scene</summary>
	public class Instance : DomObjectInterface, IBoundable, IVisible, IListable
	{
        /// <summary>
        /// Inits the meta data with the specified schema.
        /// </summary>
        /// <param name="schema">The schema.</param>
        internal static void InitMetadata(DomSchema schema) {
            // Stores the type and attribute handles in static fields, so every Instance shares
            // them.
            Type = schema.GetComplexType("instanceType");
            NameAttribute = Type.GetAttribute("name");
        }

        internal static DomComplexType Type;
        internal static DomMetaAttribute NameAttribute;

        #region Properties

        /// <summary>
        /// Gets or sets the name of the node</summary>
        public string Name
        {
            get { return (string)InternalObject.GetAttribute(NameAttribute); }
            set { InternalObject.SetAttribute(NameAttribute, value); }
        }

        #endregion

		/// <summary>
		/// Gets the nodes and meshes of the target scene</summary>
		/// <returns>The children of this node</returns>
		public override IEnumerable<DomObject> GetChildren()
		{
			List<DomObject> children = new List<DomObject>();

            DomObject parent = InternalObject.Parent;

            // The search starts at the direct parent, so the instance itself is never checked, and
            // the nearest ancestor offering a World wins.
            do
            {
                World world = parent.CreateInterface<World>();

                if (world != null)
                {
                    DomObject scene = world.GetNamedScene(Target);

                    // A missing scene ends the search here instead of trying higher ancestors, so
                    // the result is an empty list.
                    if (scene == null)
                        break;

                    IList<DomObject> sceneNodes = scene.TryGetChildren("node");
                    // Nodes are added before meshes, and that order carries through to the
                    // bounding-box loop.
                    children.AddRange(sceneNodes);

                    IList<DomObject> sceneMeshes = scene.TryGetChildren("mesh");
                    children.AddRange(sceneMeshes);
                    break;
                }

                parent = parent.Parent;

            } while (parent != null);

            return children;
		}

        #region IListable Interface Implementation

        public virtual void GetInfo(ItemInfo info)
        {
            info.Label = (string)InternalObject.GetAttribute(NameAttribute);
            info.ImageIndex = info.ImageList.Images.IndexOfKey(StandardIcon.Data);
        }
        #endregion

        #region IBoundable Interface Implementation

        /// <summary>
        /// Calculates and caches the bounding box</summary>
        /// <returns>Box</returns>
        public Box CalculateBoundingBox()
        {
            // Each call rebuilds the box from scratch and replaces the cached one.
            m_box = new Box();

            IEnumerable<DomObject> children = this.GetChildren();
            foreach (DomObject child in children)
            {
                IBoundable boundable = child.CreateInterface<IBoundable>();
                if (boundable != null)
                {
                    // Only a null box is recalculated; an empty box on a child is used as it
                    // stands. The recalculated box is stored back on the child so later calls
                    // reuse it.
                    if (boundable.BoundingBox == null)
                        boundable.BoundingBox = boundable.CalculateBoundingBox();

                    m_box.Extend(boundable.BoundingBox);
                }
            }

            return m_box;
        }

        /// <summary>
        /// Get or set bounding box</summary>
        public Box BoundingBox
        {
            get { 
                // Setting BoundingBox to null makes the next read recompute it.
                if(m_box == null)
                    CalculateBoundingBox();
                return m_box; 
            }
            set { m_box = value; }
        }

        public void BindBoundingBox(IList<DomObject> constraint) {
        }

        public void UnbindBoundingBox(IList<DomObject> constraint) {
        }

        public void BindInputDataSet(IList<DomObject> constraint) {
        }

        #endregion

        #region IVisible Interface Implementation

        /// <summary>
        /// Visible flag for rendering</summary>
        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

        #endregion

        private string Target
        {
            get {
                object target = InternalObject.GetAttribute("target");
                // When the attribute is absent, the empty string is returned and passed on to
                // GetNamedScene.
                if (target != null)
                {
                    DomUri domUri = target as DomUri;
                    return domUri.ToString();
                }
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// A null m_box means the box has not been computed yet.
        /// </summary>
        private Box m_box = null;
        private bool m_visible = true;
	}
}
