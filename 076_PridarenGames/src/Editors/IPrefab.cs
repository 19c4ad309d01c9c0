/*
 * Nameable DOM interface whose prefabs can nest through SubPrefabs.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
	public interface IPrefab : INameable, IDomObjectInterface
	{
        IList<IPrefab> SubPrefabs { get; }
        
	}
}
