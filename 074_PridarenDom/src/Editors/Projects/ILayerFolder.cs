#region Using Directives

using System.Collections.Generic;

#endregion // Using Directives

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Declares a named DOM folder of top-level layers that can create new layers.
    /// </summary>
    public interface ILayerFolder : INameable, IDomObjectInterface
    {
        ILayer CreateLayer();
        IList<ILayer> Layers { get; }
    }
}
