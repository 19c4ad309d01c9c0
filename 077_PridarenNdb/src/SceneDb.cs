/*
 * Wraps a scene-typed DOM object so callers can read its shaders, meshes and name, and keep a
 * bounding box stored in its "boundingBox" child. That child is created as soon as a matching
 * object attaches, so the box accessors and bind methods all reach the same child. A fresh box can
 * be computed from the meshes, and the bind methods add either the scene's box child or each
 * mesh's box child to a caller's constraint list.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Viewers;
using Pridaren.VectorMath;

namespace Pridaren.Ndb
{
	public class SceneDb : DomObjectInterface, INameable, IBoundable
	{
		[DomComplexType("SceneDbType", "itscene1")]
		public static DomComplexType Type;
		protected override bool CanAttach(DomObject domObject)
		{
			// Subtypes of the scene type are accepted too, since the check is assignability rather
			// than equality.
			bool canAttach = Type.IsAssignableFrom(domObject.Type);
			if (canAttach)
				InternalObject.GetOrCreateChild("boundingBox");
			return canAttach;
		}

		public List<CgfxShader> Shaders
		{
			get
			{
				// A new list of new interfaces is built on each access, so adding to or removing
				// from it leaves the DOM children unchanged.
				List<CgfxShader> shaders = new List<CgfxShader>();
				IList<DomObject> children = InternalObject.GetChild("cgfxShaders").GetChildren("cgfxShader");
				foreach (DomObject child in children)
				{
					shaders.Add(child.CreateInterface<CgfxShader>());
				}
				return shaders;
			}
		}
		public List<Mesh> Meshes
		{
			get
			{
				List<Mesh> meshes = new List<Mesh>();
				IList<DomObject> children = InternalObject.GetChild("numeshes").GetChildren("numesh");
				foreach (DomObject child in children)
				{
					meshes.Add(child.CreateInterface<Mesh>());
				}
				return meshes;
			}
		}

		public Box CalculateBoundingBox()
		{
			IList<Mesh> meshes = Meshes;
			// Starts from a default Box; with no meshes, that default box is returned as is.
			Box combinedBox = new Box();
			foreach (Mesh mesh in meshes)
			{
				combinedBox.Extend(mesh.CalculateBoundingBox());
			}
			return combinedBox;
		}

		public Box BoundingBox
		{
			get
			{
				DomObject box = InternalObject.GetOrCreateChild("boundingBox");
				return DomObjectUtil.GetBox(box);
			}
			set
			{
				DomObject box = InternalObject.GetOrCreateChild("boundingBox");
				DomObjectUtil.SetBox(box, value);
			}
		}
		public void BindBoundingBox(IList<DomObject> constraint)
		{
			constraint.Add(InternalObject.GetOrCreateChild("boundingBox"));
		}
		public void UnbindBoundingBox(IList<DomObject> constraint)
		{
			constraint.Remove(InternalObject.GetOrCreateChild("boundingBox"));
		}
		/// <summary>
		/// Binds the meshes' box children, not the scene's own, so the constraint sees each mesh's
		/// box.
		/// </summary>
		public void BindInputDataSet(IList<DomObject> constraint)
		{
			IList<Mesh> meshes = Meshes;
			foreach (Mesh mesh in meshes)
			{
				mesh.BindBoundingBox(constraint);
			}
		}

		public bool Visible
		{
			get
			{
				return true;
			}
			set
			{
			}
		}


		public string Name
		{
			get
			{
				return (string)InternalObject.GetAttribute("name");
			}
			set
			{
				// Renaming is refused: the name only ever comes from the "name" attribute.
				throw new InvalidOperationException();
			}
		}
	}
}
