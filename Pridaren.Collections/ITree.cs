using System.Collections.Generic;

namespace Pridaren.Collections
{
    /// <summary>
    /// A tree node: a value and the list of its child subtrees.
    /// </summary>
    public interface ITree<T> : IList<ITree<T>>
    {
        T Value { get; set; }
        ITree<T> Parent { get; }
    }
}
