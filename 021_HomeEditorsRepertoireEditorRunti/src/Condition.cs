/*
 * Represents one node of a condition list in its XML form: either a leaf holding a Comparison or a
 * group holding nested Conditions. Import tells the two apart by whether a conditions child with
 * condition elements exists. Leaves get their Comparison type from the name of their first child
 * element. Link records the AND/OR joining that the condition tree uses.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class Condition
    {
        /// <summary>
        /// Link defaults to true, and only false is written to XML. ConditionTree sets it to false
        /// for an Or child other than the first.
        /// </summary>
        private bool m_link;
        private bool m_isGroup;
        private Comparison m_comparison;
        private List<Condition> m_conditions;

        public Condition()
        {
            m_isGroup = false;
            m_link = true;
            m_comparison = null;
            m_conditions = new List<Condition>();
        }

        public bool Link
        {
            get { return m_link; }
            set { m_link = value; }
        }

        public bool IsGroup
        {
            get { return m_isGroup; }
            set { m_isGroup = value; }
        }

        public List<Condition> Conditions
        {
            get { return m_conditions; }
            set { m_conditions = value; }
        }

        public Comparison Comparison
        {
            get { return m_comparison; }
            set { m_comparison = value; }
        }

        /// <summary>
        /// Only leaves with a Comparison write anything; a group Condition without a Comparison
        /// produces no element here. The comparison writes its attributes and children onto the new
        /// condition element before link is added.
        /// </summary>
        public void Export( XmlDocument document, XmlNode parent )
        {
            if ( null != m_comparison )
            {
                XmlNode conditionNode = XmlHelper.CreateAndAddChildElement( document, parent, "condition" );
                m_comparison.Export( document, conditionNode );

                if ( false == m_link )
                {
                    XmlHelper.AddAttribute( document, conditionNode, "link", m_link.ToString().ToLower() );
                }
            }
        }

        /// <summary>
        /// Reads link through Boolean.Parse, which accepts "true" or "false" in any case and throws
        /// on other text. Nested condition elements under a conditions child are imported
        /// recursively.
        /// </summary>
        public static Condition Import( XmlNode node, Repertoire repertoire )
        {
            Condition condition = new Condition();

            XmlAttribute linkAttribute = node.Attributes["link"];
            if (linkAttribute != null)
            {
                condition.Link = Boolean.Parse(linkAttribute.Value);
            }

            XmlNode groupConditions = XmlHelper.GetChildNode(node, "conditions");
            if (groupConditions != null)
            {
                List<XmlNode> conditionNodes = XmlHelper.GetChildNodes(groupConditions, "condition");
                foreach (XmlNode conditionNode in conditionNodes)
                {
                    Condition conditionChild = Condition.Import(conditionNode, repertoire);
                    condition.Conditions.Add(conditionChild);
                }
            }

            condition.IsGroup = true;

            // A conditions child with no condition elements counts as a leaf here, so the
            // condition's first child must then name a registered comparison.
            if ( condition.Conditions.Count == 0 )
            {
                condition.IsGroup = false;

                condition.IsGroup = false;
                XmlNode identifierNode = node.FirstChild;
                if ( null == identifierNode )
                {
                    throw new Exception( "Failed to parse condition, identifier node expected" );
                }

                condition.Comparison = RegisteredComparisons.CreateComparisonInstance( identifierNode.Name );
                condition.Comparison.Import( node, repertoire );
            }

            return condition;
        }
    }
}
