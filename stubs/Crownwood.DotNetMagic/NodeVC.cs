// Stand-in for the Crownwood DotNetMagic node view-controller (a commercial control suite that no
// registry serves): only the entry that starts label editing.
namespace Crownwood.DotNetMagic.Controls
{
    public class NodeVC
    {
        internal static readonly NodeVC Default = new NodeVC();

        public void BeginEditNode(TreeControl tree, Node node)
        {
            tree.BeginEdit(node);
        }
    }
}
