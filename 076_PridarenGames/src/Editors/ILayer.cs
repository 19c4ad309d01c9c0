/*
 * Nameable DOM interface listing member references and nested layers, plus a visibility flag.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
	public interface ILayer : INameable, IDomObjectInterface
	{
		IList<IDomObjectReference> Members { get; }
        IList<ILayer> SubLayers { get; }
        bool Visibility { get; set; }
        
	}
}
