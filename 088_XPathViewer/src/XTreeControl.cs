/*
 * Shows an object hierarchy in a TreeView and highlights chosen objects. XTreeControl<T> rebuilds
 * the tree whenever RootObj is set, asking its subclass for each object's children, label and
 * image index, and raising NodeAdded for every node it creates; XTreeNode<T> keeps each node's
 * object and sets its highlight colour. XmlTreeControl fills these in for an XmlDocument: LoadFile
 * roots the tree at the document element, colours and images come from the shared AppConfig, and
 * SelectNodes runs an XPath query, highlights the matches and reports the count or error through
 * XPathChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Drawing;

namespace XPathViewer
{
    /// <summary>
    /// A subclass supplies the abstract members; IsEqual decides which node HighlightObjects marks
    /// for a given object.
    /// </summary>
    public abstract class XTreeControl<T> : TreeView
    {
        private XTreeNode<T> m_rootNode;
        public XTreeNode<T> RootNode { get { return m_rootNode; } }
        /// <summary>
        /// Reading this before any set throws, since RootNode is still null; setting it discards
        /// and rebuilds every node.
        /// </summary>
        public T RootObj { get { return RootNode.Obj; } set { UpdateTree(value); } }
        public delegate void NodeAddedHandler(XTreeNode<T> nodeAdded);
        /// <summary>
        /// Raised for every node the tree creates, so a handler must be attached before RootObj is
        /// first set.
        /// </summary>
        public event NodeAddedHandler NodeAdded;
        public abstract List<T> GetChildren(T parent);
        public abstract T GetParent(T child);
        public abstract string GetName(T obj);
        public abstract bool IsEqual(T a, T b);
        public abstract int GetImageIndex(T obj);

        public XTreeControl() {InitializeComponent();}

        public void UnhighlightAll()
        {
            UnhighlightNodeAndChildren(RootNode);
        }

        /// <summary>
        /// Each object is found by a depth-first search from the root, so the cost is one full tree
        /// walk per object. An object that has no node is skipped.
        /// </summary>
        public void HighlightObjects(List<T> objs)
        {
            foreach (T obj in objs)
            {
                XTreeNode<T> node = FindObject(obj);
                if (node != null)
                {
                    node.Highlighted = true;
                }
            }
        }

        /// <summary>
        /// Each node is added to the view and announced before its children are built, so NodeAdded
        /// sees the root first, then each subtree depth-first in GetChildren order.
        /// </summary>
        private void UpdateTree(T rootObj)
        {
            m_rootNode = new XTreeNode<T>(rootObj, GetName(rootObj), GetImageIndex(rootObj));
            this.Nodes.Clear();
            this.Nodes.Add(RootNode);
            NodeAdded(RootNode);
            UpdateNodeAndChildren(RootNode);
        }

        private void UpdateNodeAndChildren(XTreeNode<T> node)
        {
            node.Nodes.Clear();
            foreach (T child in GetChildren(node.Obj))
            {
                XTreeNode<T> childNode = new XTreeNode<T>(child, GetName(child), GetImageIndex(child));
                node.Nodes.Add(childNode);
                NodeAdded(childNode);
                UpdateNodeAndChildren(childNode);
            }
        }

        private XTreeNode<T> FindObject(T obj)
        {
            return FindObjectUnderNode(obj, RootNode);
        }

        /// <summary>
        /// Pre-order search: a node is tested before its children and the first match wins, so with
        /// duplicate objects only the earliest in the tree is found.
        /// </summary>
        private XTreeNode<T> FindObjectUnderNode(T obj, XTreeNode<T> node)
        {
            if (IsEqual(node.Obj, obj))
            {
                return node;
            }
            foreach (XTreeNode<T> childNode in node.Nodes)
            {
                XTreeNode<T> returnNode = FindObjectUnderNode(obj, childNode);
                if (returnNode != null)
                {
                    return returnNode;
                }
            }
            return null;
        }

        private void UnhighlightNodeAndChildren(XTreeNode<T> node)
        {
            node.Highlighted = false;
            foreach (XTreeNode<T> childNode in node.Nodes)
            {
                UnhighlightNodeAndChildren(childNode);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UserControl1
            // 
            this.Name = "UserControl1";
            this.Size = new System.Drawing.Size(378, 343);
            this.ResumeLayout(false);
        }

        #endregion
    }

    class XmlTreeControl : XTreeControl<XmlNode>
    {
        public delegate void XPathChangedHandler(int xpathResultCount, string exceptionMsg);
        public event XPathChangedHandler XPathChanged;
        private XmlDocument m_xmlDocument = new XmlDocument();

        public XmlTreeControl()
        {
            // GetImageList loads the config file on first use, so constructing this control reads
            // it; images and indices both come from the same config list.
            this.ImageList = AppConfig.Get.GetImageList();
            this.NodeAdded += new NodeAddedHandler(XmlTreeControl_NodeAdded);
        }

        void XmlTreeControl_NodeAdded(XTreeNode<XmlNode> nodeAdded)
        {
            AppConfig.Get.FormatNode(nodeAdded.Obj.NodeType, nodeAdded);
        }

        private XmlDocument XmlDocument { get { return m_xmlDocument; } set { m_xmlDocument = value; } }

        public void LoadFile(string filename)
        {
            // A null resolver keeps the document from fetching external resources such as DTDs
            // while loading.
            this.XmlDocument.XmlResolver = null;
            // If Load throws, RootObj is never set and the tree keeps showing its previous nodes.
            this.XmlDocument.Load(filename);
            // Rooting at the document element leaves out nodes outside it, such as the XML
            // declaration or a top-level comment.
            this.RootObj = this.XmlDocument.DocumentElement;
        }

        /// <summary>
        /// Attributes come before child nodes. For &lt;a id="1"&gt;x&lt;/a&gt;, a gets children id
        /// and the text x, and id gets a text child 1 because an attribute's value is held as a
        /// child node; Attributes is null for non-element nodes, hence the check.
        /// </summary>
        public override List<XmlNode> GetChildren(XmlNode parent)
        {
            List<XmlNode> childList = new List<XmlNode>();
            if (parent.Attributes != null)
            {
                foreach (XmlAttribute attribute in parent.Attributes)
                {
                    childList.Add(attribute);
                }
            }
            foreach (XmlNode child in parent.ChildNodes)
            {
                childList.Add(child);
            }
            return childList;
        }

        public override XmlNode GetParent(XmlNode child)
        {
            return child.ParentNode;
        }

        public override int GetImageIndex(XmlNode obj)
        {
            return AppConfig.Get.GetImageIndex(obj.NodeType);
        }

        public override string GetName(XmlNode data)
        {
            switch (data.NodeType)
            {
                case XmlNodeType.Element:
                case XmlNodeType.Attribute:
                    {
                        return data.Name;
                    }
                case XmlNodeType.Text:
                case XmlNodeType.Comment:
                    {
                        return data.Value;
                    }
                // Other types, such as CDATA or processing instructions, show their value; Name is
                // used only if reading Value throws.
                default:
                    {
                        string name;
                        try
                        {
                            name = data.Value;
                        }
                        catch (Exception)
                        {
                            name = data.Name;
                        }
                        return name;
                    }
            }
        }

        public override bool IsEqual(XmlNode a, XmlNode b)
        {
            // Reference identity, so only the node instances shown in the tree can match query
            // results.
            return a == b;
        }

        public void SelectNodes(string xpath)
        {
            if (this.RootNode == null)
            {
                return;
            }
            // Clears the previous query's highlights before the new matches are marked.
            UnhighlightAll();
            List<XmlNode> resultNodes = new List<XmlNode>();
            string exceptionMsg = "";
            try
            {
                // The query is evaluated with the document element as context, so relative paths
                // start there. A match that has no node in the tree, for example the document node
                // from "/", is not highlighted but is still counted.
                foreach (XmlNode node in (this.RootObj as XmlElement).SelectNodes(xpath))
                {
                    resultNodes.Add(node);
                }
                this.HighlightObjects(resultNodes);
            }
            catch (Exception ex)
            {
                exceptionMsg = ex.Message;
            }
            // Raised on success and failure alike; after an exception the count covers only nodes
            // collected before it was thrown.
            this.XPathChanged(resultNodes.Count, exceptionMsg);
        }
    }

    public class XTreeNode<T> : TreeNode
    {
        private T m_obj;
        public T Obj { get { return m_obj; } set { m_obj = value; } }
        /// <summary>
        /// Static, so every node shares the same normal and highlight colours.
        /// </summary>
        static Color ms_colourBackNormal = Color.White;
        static Color ms_colourBackHighlighted = Color.Red;
        private bool m_highlighted;
        public bool Highlighted
        {
            get
            {
                return m_highlighted;
            }
            // Setting either value overwrites the back colour, so a colour applied by FormatNode
            // is replaced with white on the first UnhighlightAll.
            set
            {
                m_highlighted = value;
                this.BackColor = m_highlighted ? ms_colourBackHighlighted : ms_colourBackNormal;
            }
        }

        public XTreeNode(T obj, string label, int imageIndex) : base()
        {
            this.Obj = obj;
            this.Text = label;
            // Using the same index for the selected image keeps the icon unchanged when the node
            // is selected.
            this.ImageIndex = imageIndex;
            this.SelectedImageIndex = imageIndex;
        }
    }
}
