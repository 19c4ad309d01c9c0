using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pridaren.Dom.Internal
{
	/// <summary>
	/// List of the DomObjects a constraint refers to.
	/// </summary>
	public abstract class DomConstraintList : Collection<DomObject>
	{
		/// <summary>
		/// Constraint this list refers to.
		/// </summary>
		protected DomConstraint m_constraint;

		/// <summary>
		/// Create a list for a constraint.
		/// </summary>
		/// <param name="constraint"></param>
		public DomConstraintList(DomConstraint constraint)
		{
			// The constraint is held for subclasses; the list itself does nothing to check that
			// its members satisfy it.
			m_constraint = constraint;
		}
	}
}
