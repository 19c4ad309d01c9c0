/*
 * Keeps a constraint's inputs and outputs in two forms: stored "input" and "output" child elements
 * that each hold an object reference, and the base class's runtime Inputs and Outputs lists of the
 * referenced objects. Bind rebuilds the runtime lists from the stored children. The Add and Remove
 * methods update both forms together.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors.Internal;

namespace Pridaren.Games.Editors
{
	public class Constraint : DomConstraint, IConstraint
	{
		public override void Bind()
		{
			// The constraint's own object goes in first, ahead of every referenced input.
			Inputs.Add(InternalObject);
			foreach (DomObject child in InternalObject.GetChildren("input"))
			{
				ObjectRef objRef = child.CreateInterface<ObjectRef>();
				// References with no target are skipped, so they never reach the runtime lists.
				if (objRef.InternalReference != null)
					Inputs.Add(objRef.InternalReference);
			}
			foreach (DomObject child in InternalObject.GetChildren("output"))
			{
				ObjectRef objRef = child.CreateInterface<ObjectRef>();
				if (objRef.InternalReference != null)
					Outputs.Add(objRef.InternalReference);
			}
		}

		public void AddInput(DomObject obj)
		{
			DomObject child = InternalObject.CreateChild("input");
			ObjectRef objRef = child.CreateInterface<ObjectRef>();
			objRef.InternalReference = obj;
			Inputs.Add(obj);
			InputList.Add(objRef);
		}

		public void RemoveInput(DomObject obj)
		{
			// Only the first reference that points at obj is dropped; the loop stops right after
			// the removal.
			foreach (ObjectRef objRef in InputList)
			{
				if (objRef.InternalReference == obj)
				{
					InputList.Remove(objRef);
					Inputs.Remove(obj);
					break;
				}
			}
		}

		public void AddOutput(DomObject obj)
		{
			DomObject child = InternalObject.CreateChild("output");
			ObjectRef objRef = child.CreateInterface<ObjectRef>();
			objRef.InternalReference = obj;
			Outputs.Add(obj);
			OutputList.Add(objRef);
		}

		public void RemoveOutput(DomObject obj)
		{
			foreach (ObjectRef objRef in OutputList)
			{
				if (objRef.InternalReference == obj)
				{
					OutputList.Remove(objRef);
					Outputs.Remove(obj);
					break;
				}
			}
		}

		/// <summary>
		/// The explicit interface versions read the same stored children, typed as generic
		/// references.
		/// </summary>
		IList<IDomObjectReference> IConstraint.InputList
		{
			get { return GetChildren<IDomObjectReference>("input"); }
		}

		IList<IDomObjectReference> IConstraint.OutputList
		{
			get { return GetChildren<IDomObjectReference>("output"); }
		}

		public IList<ObjectRef> InputList {
			get { return GetChildren<ObjectRef>("input"); }
		} 
		
		public IList<ObjectRef> OutputList {
			get { return GetChildren<ObjectRef>("output"); }
		}

		new private IList<DomObject> Inputs
		{
			get { return base.Inputs; }
		}

		new private IList<DomObject> Outputs
		{
			get { return base.Outputs; }
		}
	}
}
