/*
 * Places copies of a referenced object at even intervals along the parent linear and caches the
 * resulting transforms. GetAllInstances rebuilds the cache only when the recalc flag is set.
 * Invalidate, which control points call on their linear's modifiers, sets the flag again, and so
 * does every child, attribute or child-value change. Each rebuilt transform can be reduced to a
 * pure translation and projected onto snap objects. It is then stored as an "instanceMatrix" child
 * and paired with the instance reference in the returned array.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.VectorMath;
namespace Pridaren.Games.Editors.Linears
{
	public class IntervalInstancer : DomObjectInterface, IInstancer, IModifier, IConstructible
	{
		/// <summary>
		/// Cache returned by GetAllInstances; empty until the first rebuild.
		/// </summary>
		private InstanceInfo[] m_instances = new InstanceInfo[0];
		private bool m_recalcInstances = true;

		[DomComplexType("intervalInstancerType", "gap")]
		public static DomComplexType Type;
		[DomMetaElement("instance", "intervalInstancerType", "gap")]
		public static DomMetaElement InstanceElement;
		[DomMetaElement("snapToObject", "intervalInstancerType", "gap")]
		public static DomMetaElement SnapToObjectElement;
		[DomMetaElement("projection", "intervalInstancerType", "gap")]
		public static DomMetaElement ProjectionElement;
		[DomMetaElement("instanceMatrix", "intervalInstancerType", "gap")]
		public static DomMetaElement InstanceMatrixElement;
		[DomMetaAttribute("length", "intervalInstancerType", "gap")]
		public static DomMetaAttribute LengthAttribute;
		[DomMetaAttribute("orientOnLinear", "intervalInstancerType", "gap")]
		public static DomMetaAttribute OrientOnLinearAttribute;
		[DomMetaAttribute("biDirectionalProjection", "intervalInstancerType", "gap")]
		public static DomMetaAttribute BiDirectionalProjectionAttribute;
		

		protected override bool CanAttach(DomObject domObject)
		{
			return Type.IsAssignableFrom(domObject.Type);
		}


		public InstanceInfo[] GetAllInstances()
		{
			bool orientOnLinear = (bool)InternalObject.GetAttribute(OrientOnLinearAttribute);

			ILinear linear = InternalObject.Parent.CreateInterface<ILinear>();

			if (linear != null && m_recalcInstances)
			{
				float length = linear.GetLength();
				float recordLength = IntervalLength;

				// Fraction of the linear covered by one interval; length 10 and interval 3 give t
				// = 0.3.
				float t = recordLength/length;
				
				// Skips rebuilding when the interval is not positive or not shorter than the
				// linear; the earlier cache is then returned, and the flag is still cleared below.
				if (recordLength > 0.0f && t < 1.0f)
				{
					// Truncates, so length 10 and interval 3 give 3 instances at t = 0, 0.3 and
					// 0.6; the first one always sits at the start.
					int recordCount = (int)(length / recordLength);	

					m_instances = new InstanceInfo[recordCount];

					Instances.Clear();

					for (int k = 0; k < recordCount; k++)
					{
						float t_ = k * t;
						
						Matrix4F matrix = linear.Interpolate(t_);

						if (!orientOnLinear)
						{
							// Keeps only the position (elements 12 to 14), so instances are not
							// turned to follow the linear.
							matrix = Matrix4F.CreateTranslation(new Vec3F(matrix.M[12], matrix.M[13], matrix.M[14]));
						}

						if (SnapRefernces.Count > 0)
						{
							List<DomObject> referencedObjects = new List<DomObject>();
							foreach (IDomObjectReference reference in SnapRefernces)
							{
								// Snap references with no target are ignored; when all are unset,
								// the projection gets an empty list.
								if (reference.InternalReference != null)
								{
									referencedObjects.Add(reference.InternalReference);
								}
							}

							matrix = InstancerUtils.Project(matrix, referencedObjects, ProjectionDirection,
								InternalObject, (bool)InternalObject.GetAttribute(BiDirectionalProjectionAttribute));
						}

						AddInstance(matrix);

						m_instances[k] = new InstanceInfo(InstanceRefernce, matrix);
					}
				}

				// Cleared whenever a linear was found, whether or not a rebuild happened; with no
				// parent linear the flag stays set and the cache is kept.
				m_recalcInstances = false;
			}

			return m_instances;
		}

		public void Invalidate()
		{
			// Let's rebuild the instances next time we
			// need them.
			m_recalcInstances = true;
		}

		private void AddInstance(Matrix4F xform)
		{
			// Create attribute tuple on the fly
			DomObject obj = InternalObject.CreateChild(InstanceMatrixElement);
			obj.SetMatrix(xform);

			InternalObject.AddChild(InstanceMatrixElement, obj);
		}

		public float IntervalLength
		{
			get { return (float)InternalObject.GetAttribute(LengthAttribute); }
			set { InternalObject.SetAttribute(LengthAttribute, value); }
		}

		public IDomObjectReference InstanceRefernce
		{
			get { return GetChild<IDomObjectReference>(InstanceElement); }
		}

		public IList<IDomObjectReference> SnapRefernces
		{
			get { return GetChildren<IDomObjectReference>(SnapToObjectElement); }
		}

		public Vec3F ProjectionDirection
		{
			get
			{
				DomObject projectionObject = InternalObject.GetOrCreateChild(ProjectionElement);
				return projectionObject.GetVector();
			}
			set
			{
				DomObject projectionObject = InternalObject.GetOrCreateChild(ProjectionElement);
				projectionObject.SetVector(value);
			}
		}

		public IList<DomObject> Instances
		{
			get { return InternalObject.GetChildren(InstanceMatrixElement); }
		}

		public override IEnumerable<DomObject> GetChildren()
		{
			List<DomObject> results = new List<DomObject>();

			results.AddRange(InternalObject.GetChildren(InstanceElement));
			results.AddRange(InternalObject.GetChildren(SnapToObjectElement));

			return results;
		}

		public void Construct()
		{
			// Defaults for a new instancer: an interval of one unit and an existing projection
			// element.
			IntervalLength = 1.0f;
			InternalObject.GetOrCreateChild(ProjectionElement);
		}

		protected override void OnChildInserted(ChildEventArgs e)
		{
			// Any structural change can affect the result, so the next GetAllInstances call
			// rebuilds.
			m_recalcInstances = true;
		}

		protected override void OnChildRemoved(ChildEventArgs e)
		{
			m_recalcInstances = true;
		}

		protected override void OnAttributeChanged(AttributeEventArgs e)
		{
			m_recalcInstances = true;
		}

		protected override void OnChildValueChanged(ValueEventArgs e)
		{
			m_recalcInstances = true;
		}
	}
}
