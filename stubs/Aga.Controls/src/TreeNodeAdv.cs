// Stands in for Aga.Controls.Tree.TreeNodeAdv of the TreeViewAdv control (outside code that no
// registry serves): a tree control's node, holding a model object in Tag; dragged nodes travel
// as TreeNodeAdv[]. Child wrappers are not made here (Children stays empty).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
    public class TreeNodeAdv
    {
        public TreeNodeAdv(object tag)
        {
            Tag = tag;
            Children = new ReadOnlyCollection<TreeNodeAdv>(new List<TreeNodeAdv>());
        }

        public object Tag { get; private set; }

        public ReadOnlyCollection<TreeNodeAdv> Children { get; private set; }
    }
}
