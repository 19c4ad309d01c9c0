/*
 * Builds and serialises a tree of AND/OR operator nodes whose leaves wrap Condition objects,
 * mapping it to and from a nested list of condition elements. On export, operators become link
 * attributes and nested condition/conditions wrappers, and on import the link attributes and
 * groups are rebuilt into operator nodes. GetDepth, GetBreadth and IsEmpty measure the tree held
 * in Root. The code relies on each node's Parent and Children to decide links and nesting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class ConditionTree
    {
        private BaseNode m_root;

        public ConditionTree()
        {
            m_root = null;
        }

        public BaseNode Root
        {
            get { return m_root; }
            set { m_root = value; }
        }

        /// <summary>
        /// Counts edges on the longest path down from node. A leaf gives 0, and a node whose only
        /// child is a leaf gives 1.
        /// </summary>
        private int TraverseDepthFirst( BaseNode node )
        {
            int maxDepth = 0;
            foreach( BaseNode childNode in node.Children )
            {
                maxDepth = Math.Max( maxDepth, TraverseDepthFirst( childNode ) + 1 );
            }
            return maxDepth;
        }

        /// <summary>
        /// Returns 1 for an empty tree, otherwise 1 plus the edge depth. For example, a root with
        /// leaf children gives 2.
        /// </summary>
        public int GetDepth()
        {
            int maxDepth = 1;
            if( m_root != null )
            {
                maxDepth += TraverseDepthFirst( m_root );
            }

            return maxDepth;
        }

        /// <summary>
        /// Returns the largest child count of any node in the subtree, not the number of nodes on
        /// one level. A root with 3 leaves, one of which has 5 children, gives 5.
        /// </summary>
        private int TraverseBreadthFirst( BaseNode node )
        {
            int maxBreadth = node.Children.Count;

            int temp = 0;
            foreach( BaseNode childNode in node.Children )
            {
                temp = TraverseBreadthFirst( childNode );
                if( temp > maxBreadth )
                {
                    maxBreadth = temp;
                }
            }

            return maxBreadth;
        }

        /// <summary>
        /// Returns 1 for an empty tree, otherwise 2 plus the widest fan-out. For example, a root
        /// with 3 leaf children gives 1 + (3 + 1) = 5.
        /// </summary>
        public int GetBreadth()
        {
            int maxBreadth = 1;
            if( m_root != null )
            {
                maxBreadth += ( TraverseBreadthFirst( m_root ) + 1 );
            }

            return maxBreadth;
        }

        /// <summary>
        /// True unless the root has children, so a root that is a single ConditionNode, or an
        /// operator with no children, also counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            bool result = true;
            if( m_root != null )
            {
                if( m_root.Children.Count > 0 )
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// And is implicit in the XML, so only an Or parent adds link="false" to the wrapper
        /// element.
        /// </summary>
        private void AssignLinkAttribute( OperatorNode node, XmlDocument document, XmlNode xmlNode )
        {
            bool isAndLink = ( node.Type == OperatorNode.Operator.And );
            if( !isAndLink )
            {
                XmlHelper.AddAttribute( document, xmlNode, "link", "false" );
            }
        }

        /// <summary>
        /// Root operators add no element: their children go straight into the top conditions
        /// element. Nested operators open a condition/conditions pair, and their children are
        /// written inside it.
        /// </summary>
        private void ExportConditionTreeTraverse( BaseNode node, XmlDocument document, XmlNode parent, int siblingIndex )
        {
            if( node is ConditionNode )
            {
                ConditionNode condition = node as ConditionNode;
                if( condition.Parent is OperatorNode )
                {
                    OperatorNode parentOperator = condition.Parent as OperatorNode;
                    bool isAndLink = ( parentOperator.Type == OperatorNode.Operator.And );
                    // Under an Or, the first sibling keeps link true and the rest get false. For
                    // children A, B, C this gives true, false, false, which marks where each Or
                    // branch begins.
                    condition.Value.Link = isAndLink || siblingIndex == 0;
                }
                condition.Value.Export( document, parent );
            }

            // Replacing parent here makes the loop below write this operator's children into the
            // new conditions wrapper instead of the caller's element.
            if( node is OperatorNode && node.Parent is OperatorNode )
            {
                OperatorNode operatorNode = node as OperatorNode;
                OperatorNode parentOperator = operatorNode.Parent as OperatorNode;

                XmlNode conditionXmlNode = XmlHelper.CreateAndAddChildElement( document, parent, "condition" );

                XmlNode operatorXmlNode = XmlHelper.CreateAndAddChildElement( document, conditionXmlNode, "conditions" );

                AssignLinkAttribute( parentOperator, document, conditionXmlNode );

                parent = operatorXmlNode;
            }

            for( int i = 0; i < node.Children.Count; ++i )
            {
                BaseNode childNode = node.Children[i];
                ExportConditionTreeTraverse( childNode, document, parent, i );
            }
        }

        public void ExportConditionTree( XmlDocument document, XmlNode parent )
        {
            XmlNode rootNode = XmlHelper.CreateAndAddChildElement( document, parent, "conditions" );

            if( m_root != null )
            {
                ExportConditionTreeTraverse( m_root, document, rootNode, 0 );
            }
        }

        public static bool PeekIsGroup( XmlNode node)
        {
            bool result = false;

            XmlNode groupConditions = XmlHelper.GetChildNode(node, "conditions");
            if (groupConditions != null)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Defaults to true when the attribute is absent, and throws on text Boolean.Parse rejects.
        /// </summary>
        public static bool PeekIsLink( XmlNode node )
        {
            bool link = true;
            XmlAttribute linkAttribute = node.Attributes["link"];
            if (linkAttribute != null)
            {
                link = Boolean.Parse(linkAttribute.Value);
            }

            return link;
        }

        /// <summary>
        /// A list is treated as linked only if no non-group node has link="false". One false makes
        /// the whole level an Or.
        /// </summary>
        static private bool PeekIsLink(List<XmlNode> conditions)
        {
            bool result = true;
            foreach (XmlNode condition in conditions)
            {
                if (!PeekIsGroup(condition))
                {
                    if (!PeekIsLink(condition))
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        static private OperatorNode PickOperatorNode(bool link)
        {
            OperatorNode node = new OperatorNode(OperatorNode.Operator.Or);
            if (link)
            {
                node.Type = OperatorNode.Operator.And;
            }

            return node;
        }

        /// <summary>
        /// Splits nodes by whether they have a conditions child, keeping the original order within
        /// each output list.
        /// </summary>
        static private void SortNodes(List<XmlNode> conditionNodes, out List<XmlNode> groupNodes, out List<XmlNode> conditioNodes)
        {
            groupNodes = new List<XmlNode>();
            conditioNodes = new List<XmlNode>();

            foreach (XmlNode node in conditionNodes)
            {
                if (PeekIsGroup(node))
                {
                    groupNodes.Add(node);
                }
                else
                {
                    conditioNodes.Add(node);
                }
            }
        }

        static public ConditionNode ImportConditionNode( XmlNode node, Repertoire repertoire )
        {
            ConditionNode conditionNode = new ConditionNode();
            Condition value = Condition.Import( node, repertoire );
            conditionNode.Value = value;
            return conditionNode;
        }

        /// <summary>
        /// Rebuilds a subtree from one level of condition elements. Leaves go first under one
        /// operator chosen by their links, then each group wraps the tree so far. For example,
        /// leaves A and B plus a group G with link="false" give Or(And(A, B), subtree of G).
        /// </summary>
        static public BaseNode ImportConditionTree( List<XmlNode> conditions, Repertoire repertoire )
        {
            List<XmlNode> groupConditions = new List<XmlNode>();
            List<XmlNode> contitionConditions = new List<XmlNode>();

            SortNodes(conditions, out groupConditions, out contitionConditions);

            // A single leaf with no groups becomes the whole subtree with no operator above it.
            if (groupConditions.Count == 0 && contitionConditions.Count == 1)
            {
                return ImportConditionNode(contitionConditions[0], repertoire);
            }

            bool link = PeekIsLink(contitionConditions);

            BaseNode rootNode = PickOperatorNode(link);

            // With one leaf, the chosen operator is dropped and the leaf stands alone until a
            // group wraps it. With no leaves, the operator stays childless.
            if (contitionConditions.Count == 1)
            {
                ConditionNode node = ImportConditionNode(contitionConditions[0], repertoire);
                rootNode = node;
            }
            else
            {
                foreach (XmlNode node in contitionConditions)
                {
                    ConditionNode conditionNode = ImportConditionNode(node, repertoire);
                    rootNode.AddChild(conditionNode);
                }
            }

            if (groupConditions.Count > 0)
            {
                foreach (XmlNode node in groupConditions)
                {
                    link = PeekIsLink(node);
                    OperatorNode parentNode = PickOperatorNode(link);
                    // A childless operator is not kept as a child, so a level that holds only
                    // groups starts with the first group's operator as its root.
                    if (rootNode is ConditionNode || rootNode.Children.Count > 0)
                    {
                        parentNode.AddChild(rootNode);
                    }
                    rootNode = parentNode;

                    XmlNode groupElement = XmlHelper.GetChildNode(node, "conditions");
                    List<XmlNode> groupNodes = XmlHelper.GetChildNodes(groupElement, "condition");
                    rootNode.AddChild(ImportConditionTree(groupNodes, repertoire));
                }
            }

            return rootNode;
        }
    }
}
