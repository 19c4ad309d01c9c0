// Stand-in for Sce.Atf.Controls.TreeItemRenderer of the Authoring Tools Framework (outside code
// that no registry serves): draws the labels of a TreeControl's nodes; subclasses draw their own.
using System.Drawing;
using System.Windows.Forms;

namespace Sce.Atf.Controls
{
    /// <summary>Measures and draws node labels for a TreeControl (set as its ItemRenderer)</summary>
    public class TreeItemRenderer
    {
        /// <summary>Gets the control the renderer draws for</summary>
        public TreeControl Owner { get; internal set; }

        /// <summary>Gets the size of the expand box before each node</summary>
        public Size ExpanderSize
        {
            get { return new Size(16, 16); }
        }

        /// <summary>Gets the size the node's label takes</summary>
        public virtual Size MeasureLabel(TreeControl.Node node, Graphics g)
        {
            return TextRenderer.MeasureText(g, node.Label, GetDefaultFont(node, g));
        }

        /// <summary>Draws the node's label with its top left corner at x, y</summary>
        public virtual void DrawLabel(TreeControl.Node node, Graphics g, int x, int y)
        {
            Rectangle bounds = new Rectangle(new Point(x, y), MeasureLabel(node, g));
            if (node.Selected)
                g.FillRectangle(SystemBrushes.Highlight, bounds);
            TextRenderer.DrawText(g, node.Label, GetDefaultFont(node, g), bounds.Location,
                node.Selected ? SystemColors.HighlightText : SystemColors.WindowText);
        }

        /// <summary>Gets the font of the node's label</summary>
        public virtual Font GetDefaultFont(TreeControl.Node node, Graphics g)
        {
            return node.TreeNode.NodeFont ?? Owner.Font;
        }
    }
}
