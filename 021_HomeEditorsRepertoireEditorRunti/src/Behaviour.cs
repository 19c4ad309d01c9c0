/*
 * Holds one behaviour of a repertoire (its name, initial state, attributes, condition tree, output
 * and states) and moves it to and from XML. Import reads a behaviour element into a new instance,
 * and Export writes the same parts back under a new "behaviour" element. Each part delegates to
 * its own type's Import and Export, passing the repertoire through. ListAnimResources gathers the
 * animation resources of every state, in state order.
 */
using System.Collections.Generic;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class Behaviour
    {
        string m_name;

        Output m_output;

        string m_initialState;
        List< State > m_states;
        ConditionTree m_conditionTree;

        List< RepertoireAttribute > m_attributes;

        RepertoireConfig m_config;

        public Behaviour()
        {
            m_states = new List<State>();
            m_conditionTree = new ConditionTree();
            m_attributes = new List<RepertoireAttribute>();
            m_output = null;
            // An empty initial state is the default. Export skips empty values, and Import falls
            // back to empty when the element is absent, so an unset initial state round-trips as
            // unset.
            m_initialState = string.Empty;
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public Output Output
        {
            get { return m_output; }
            set { m_output = value; }
        }

        public string InitialState
        {
            get { return m_initialState; }
            set { m_initialState = value; }
        }

        public List<State> States
        {
            get { return m_states; }
        }

        public ConditionTree ConditionTree
        {
            get { return m_conditionTree; }
            set { m_conditionTree = value; }
        }

        public List<RepertoireAttribute> Attributes
        {
            get { return m_attributes; }
        }

        /// <summary>
        /// Concatenates each state's own list in state order. Duplicates across states are kept, so
        /// a resource used by two states appears twice.
        /// </summary>
        public List<string> ListAnimResources()
        {
            List<string> animList = new List<string>();

            foreach( State state in m_states )
            {
                animList.AddRange( state.ListAnimResources() );
            }

            return animList;
        }

        /// <summary>
        /// Children are written in a fixed order: name, optional initial_state, attributes,
        /// optional conditions, optional output, then states. The conditions block is written only
        /// when the tree has a root, and output only when one is set.
        /// </summary>
        public void Export( XmlDocument document, XmlNode parent )
        {
            XmlNode newChildNode = XmlHelper.CreateAndAddChildElement( document, parent, "behaviour" );

            XmlHelper.WriteChildElementInnerText( document, newChildNode, "name", m_name );
            if ( false == string.IsNullOrEmpty( m_initialState ) )
            {
                XmlHelper.WriteChildElementInnerText( document, newChildNode, "initial_state", m_initialState );
            }

            // Write Attributes
            foreach( RepertoireAttribute attribute in m_attributes )
            {
                attribute.Export( document, newChildNode );
            }

            if ( m_conditionTree.Root != null )
            {
                m_conditionTree.ExportConditionTree( document, newChildNode );
            }

            if ( null != m_output )
            {
                m_output.Export( document, newChildNode );
            }

            foreach( State state in m_states )
            {
                state.Export( document, newChildNode );
            }
        }

        /// <summary>
        /// Builds a fresh Behaviour and fills it from child elements found by name. The name and
        /// initial state default to empty, and a missing conditions or output element leaves the
        /// tree root or the output null.
        /// </summary>
        public static Behaviour Import( XmlNode node, Repertoire repertoire )
        {
            Behaviour behaviour = new Behaviour();

            behaviour.Name = XmlHelper.ReadChildElementInnerText("name", node, string.Empty);
            behaviour.InitialState = XmlHelper.ReadChildElementInnerText("initial_state", node, string.Empty);

            List< XmlNode > attributeNodes = XmlHelper.GetChildNodes( node, "attribute" );
            foreach ( XmlNode attributeNode in attributeNodes )
            {
                RepertoireAttribute attribute = RepertoireAttribute.Import( attributeNode, repertoire );
                behaviour.Attributes.Add( attribute );
            }

            {
                XmlNode conditionsNode = XmlHelper.GetChildNode( node, "conditions" );
                if ( null != conditionsNode )
                {
                    List<XmlNode> conditionNodes = XmlHelper.GetChildNodes(conditionsNode, "condition");
                    // A conditions element with no condition children still produces a root:
                    // ImportConditionTree returns an And operator with no children, so Export
                    // later writes an empty conditions element.
                    behaviour.ConditionTree.Root = ConditionTree.ImportConditionTree(conditionNodes, repertoire);
                }
            }

            {
                XmlNode outputNode = XmlHelper.GetChildNode(node, "output");
                if ( null != outputNode )
                {
                    behaviour.Output = Output.Import( outputNode, repertoire );
                }
            }

            List< XmlNode > stateNodes = XmlHelper.GetChildNodes( node, "state" );
            foreach ( XmlNode stateNode in stateNodes )
            {
                State state = State.Import( stateNode, repertoire );
                behaviour.States.Add( state );
            }

            return behaviour;
        }
    }
}
