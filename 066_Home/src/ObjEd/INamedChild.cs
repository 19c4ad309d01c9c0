using System.Windows.Forms;

namespace Home.Object
{
    /// <summary>
    /// Interface used by named child objects of all types</summary>
    public interface INamedChild
    {
        /// <summary>
        /// Name of the child. It exposes a getter only.
        /// </summary>
        string Name { get; }
    }
}
