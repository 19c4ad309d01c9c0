/*
 * Nameable DOM interface exposing two reference lists, Statecharts and Scripts.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
	public interface IBehavior : INameable, IDomObjectInterface
	{
		IList<IDomObjectReference> Statecharts { get; }

		IList<IDomObjectReference> Scripts { get; } 
	}
}
