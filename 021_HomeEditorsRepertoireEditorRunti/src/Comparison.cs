/*
 * Models the comparisons a condition can test and their XML form, including a previous or current
 * state or behaviour, an age, a register and a literal value. Each comparison writes three things
 * onto the condition element it is given: an optional "comparison" operator attribute through
 * ComparisonType, an identifier element named after the comparison, and a compare_to element
 * through CompareTo. Import reverses this, reading the operator attribute first and then the
 * identifier and compare_to children. Value types for compare_to and compare_value are created by
 * name from the configuration's value types, from the element's "type" attribute.
 */
using System;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    /// <summary>
    /// m_name doubles as the XML element name that identifies the comparison. CompareInternal and
    /// CompareRegister write it as that element name on export.
    /// </summary>
    public abstract class Comparison
    {
        protected string m_name;

        public abstract void Import( XmlNode node, Repertoire repertoire );
        public abstract void Export( XmlDocument document, XmlNode parent );

        public Comparison( string name )
        {
            m_name = name;
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

    };

    /// <summary>
    /// Compares a built-in runtime quantity chosen by the subclass's name. The identifier element
    /// carries no content of its own, and only its name matters.
    /// </summary>
    public class CompareInternal : Comparison
    {
        ComparisonType m_comparisonType;
        CompareTo m_compareTo;

        public CompareInternal( string name )
            : base( name )
        {
            m_comparisonType = null;
            m_compareTo = null;
        }

        public CompareTo CompareTo
        {
            get { return m_compareTo; }
            set { m_compareTo = value; }
        }

        public ComparisonType ComparisonType
        {
            get { return m_comparisonType; }
            set { m_comparisonType = value; }
        }

        public override void Import( XmlNode node, Repertoire repertoire )
        {
            m_comparisonType = ComparisonType.Import( node, repertoire );

            // The first child of the condition element must be the identifier. If its name differs
            // from m_name, for example "compare_state_age" read by a ComparePreviousState, import
            // throws instead of loading the wrong comparison.
            XmlNode identifierNode = node.FirstChild;
            if ( null == identifierNode )
            {
                throw new Exception( "Failed to load comparison, identifier node expected" );
            }
            if ( String.Compare( identifierNode.Name, m_name ) != 0 )
            {
                throw new Exception( "Comparison import mismatch" );
            }

            m_compareTo = new CompareTo();
            m_compareTo.Import( node, repertoire );
        }

        /// <summary>
        /// Both parts are required, and either being null throws. The operator attribute and the
        /// empty identifier element are appended before CompareTo is checked, so a null CompareTo
        /// throws with the parent already partly written.
        /// </summary>
        public override void Export( XmlDocument document, XmlNode parent )
        {
            if ( null == m_comparisonType )
            {
                throw new Exception( "Failed to export compare register, ComparisonType is null" );
            }

            m_comparisonType.Export( document, parent );

            XmlHelper.CreateAndAddChildElement( document, parent, m_name );

            if ( null == m_compareTo )
            {
                throw new Exception( "Failed to export compare register, Compare To is null" );
            }
            m_compareTo.Export( document, parent );

        }
    };

    /// <summary>
    /// This and the following subclasses only fix the identifier name. All reading and writing
    /// comes from CompareInternal.
    /// </summary>
    public class ComparePreviousState : CompareInternal
    {
        public ComparePreviousState()
            : base( "compare_previous_state" )
        {
        }
    };

    public class ComparePreviousBehaviour : CompareInternal
    {
        public ComparePreviousBehaviour() : base( "compare_previous_behaviour" )
        {
        }
    };

    public class CompareCurrentBehaviour : CompareInternal
    {
        public CompareCurrentBehaviour() : base( "compare_current_behaviour" )
        {
        }
    };

    public class CompareStateAge : CompareInternal
    {
        public CompareStateAge() : base( "compare_state_age" )
        {
        }
    };

    public class CompareBehaviourAge : CompareInternal
    {
        public CompareBehaviourAge()
            : base( "compare_behaviour_age" )
        {
        }
    };

    public class CompareNetworkAge : CompareInternal
    {
        public CompareNetworkAge() : base( "compare_network_age" )
        {
        }
    };

    /// <summary>
    /// Compares a named register against a value. The register name is stored as the inner text of
    /// a compare_register element.
    /// </summary>
    public class CompareRegister : Comparison
    {
        string m_register;
        CompareTo m_compareTo;
        ComparisonType m_comparisonType;

        public CompareRegister()
            : base( "compare_register" )
        {
            m_register = null;
            m_compareTo = null;
            m_comparisonType = null;
        }

        public string Register
        {
            get { return m_register; }
            set { m_register = value; }
        }

        public CompareTo CompareTo
        {
            get { return m_compareTo; }
            set { m_compareTo = value; }
        }

        public ComparisonType ComparisonType
        {
            get { return m_comparisonType; }
            set { m_comparisonType = value; }
        }


        /// <summary>
        /// Writes the operator attribute, then the compare_register element, then compare_to. A
        /// null Register throws after the empty element has already been appended.
        /// </summary>
        public override void Export( XmlDocument document, XmlNode parent )
        {
            if ( null == m_comparisonType )
            {
                throw new Exception( "Failed to export compare register, ComparisonType is null" );
            }

            m_comparisonType.Export( document, parent );

            XmlNode registerNode = XmlHelper.CreateAndAddChildElement( document, parent, m_name );

            if ( null == m_register )
            {
                throw new Exception( "Failed to export compare register, Register is null" );
            }
            registerNode.InnerText = m_register;

            if ( null == m_compareTo )
            {
                throw new Exception( "Failed to export compare register, Compare To is null" );
            }
            m_compareTo.Export( document, parent );

        }

        /// <summary>
        /// Requires a compare_register child with non-empty text. For example,
        /// &lt;compare_register/&gt; throws instead of storing an empty register name.
        /// </summary>
        public override void Import( XmlNode node, Repertoire repertoire )
        {
            RepertoireConfig environment = RepertoireConfig.GetInstance();

            m_comparisonType = ComparisonType.Import( node, repertoire);

            XmlNode registerNode = XmlHelper.GetChildNode(node, "compare_register");
            if ( null == registerNode )
            {
                throw new Exception( "Failed to parse compare register, 'compare_register' node expected" );
            }

            string registryName = registerNode.InnerText;
            if ( string.IsNullOrEmpty( registryName ) )
            {
                throw new Exception( "Failed to parse compare register, compare_register name expected" );
            }
            m_register = registryName;

            m_compareTo = new CompareTo();
            m_compareTo.Import( node, repertoire );
        }
    };

    /// <summary>
    /// Wraps the right-hand value of a comparison in a compare_to element. Its concrete value type
    /// is decided on import by the element's "type" attribute.
    /// </summary>
    public class CompareTo
    {
        private RepertoireValue m_value;
        public CompareTo()
        {
            m_value = null;
        }

        public RepertoireValue Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// The compare_to element is appended before the null check, so a missing value throws with
        /// an empty compare_to already in the parent.
        /// </summary>
        public void Export(XmlDocument document, XmlNode parent )
        {
            XmlNode newChildNode = XmlHelper.CreateAndAddChildElement( document, parent, "compare_to" );
            if ( null == m_value )
            {
                throw new Exception( "Failed to export compare to, value is null" );
            }

            m_value.Export( document, newChildNode );
        }

        /// <summary>
        /// Looks up compare_to beneath the given condition element, not beneath the identifier. A
        /// missing element or a missing "type" attribute each throws with its own message.
        /// </summary>
        public void Import( XmlNode node, Repertoire repertoire )
        {
            RepertoireConfig environment = RepertoireConfig.GetInstance();

            XmlNode compareToNode = XmlHelper.GetChildNode( node, "compare_to" );
            if ( null == compareToNode )
            {
                throw new Exception( "Failed to parse, compare_to node expected" );
            }
            XmlAttribute typeAttribute = compareToNode.Attributes[ "type" ];
            if ( null == typeAttribute )
            {
                throw new Exception( "Failed to parse, compare_to type expected" );
            }

            // The instance comes from the configuration's registered value types, matched by the
            // type attribute's text, and then reads its own content from the compare_to element.
            m_value = RepertoireValueTypes.CreateValueTypeInstance(environment.GetValueTypes(), typeAttribute.Value );
            m_value.Import( compareToNode, repertoire );

            if ( null == m_value )
            {
                throw new Exception( "Failed to parse, unhandled value type: " + typeAttribute.Value );
            }
        }
    }

    /// <summary>
    /// Compares a literal value, held in a compare_value element, against the compare_to value.
    /// Both values carry their own type.
    /// </summary>
    public class CompareValue : Comparison
    {
        private RepertoireValue m_value;
        private CompareTo m_compareTo;
        private ComparisonType m_comparisonType;

        public CompareValue()
            : base( "compare_value" )
        {
            m_value = null;
            m_compareTo = null;
            m_comparisonType = null;
        }

        public RepertoireValue Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public CompareTo CompareTo
        {
            get { return m_compareTo; }
            set { m_compareTo = value; }
        }

        public ComparisonType ComparisonType
        {
            get { return m_comparisonType; }
            set { m_comparisonType = value; }
        }

        /// <summary>
        /// The value is exported inside the compare_value element, while compare_to is written as a
        /// sibling on the condition element.
        /// </summary>
        public override void Export( XmlDocument document, XmlNode parent )
        {
            if ( null == m_comparisonType )
            {
                throw new Exception( "Failed to export compare value, ComparisonType is null" );
            }

            m_comparisonType.Export( document, parent );

            if ( null == m_value )
            {
                throw new Exception( "Failed to export compare value, value is null" );
            }

            XmlNode valueNode = XmlHelper.CreateAndAddChildElement( document, parent, m_name );
            m_value.Export( document, valueNode );

            if ( null == m_compareTo )
            {
                throw new Exception( "Failed to export compare value, Compare To is null" );
            }
            m_compareTo.Export( document, parent );

        }

        /// <summary>
        /// Unlike CompareRegister, this reads the type of the left-hand value from a "type"
        /// attribute on compare_value and builds it the same way CompareTo does.
        /// </summary>
        public override void Import( XmlNode node, Repertoire repertoire )
        {
            RepertoireConfig environment = RepertoireConfig.GetInstance();

            m_comparisonType = ComparisonType.Import( node, repertoire);

            XmlNode valueNode = XmlHelper.GetChildNode(node, "compare_value");
            if ( null == valueNode )
            {
                throw new Exception( "Failed to load compare value, compare value node expected" );
            }

            XmlAttribute valueTypeAttribute = valueNode.Attributes["type"];
            if ( null == valueTypeAttribute )
            {
                throw new Exception( "Failed to load compare value, type attribute expected" );
            }

            m_value = RepertoireValueTypes.CreateValueTypeInstance(environment.GetValueTypes(), valueTypeAttribute.Value );
            m_value.Import( valueNode, repertoire );

            m_compareTo = new CompareTo();
            m_compareTo.Import( node, repertoire );
        }
    };

    /// <summary>
    /// Holds the relational operator of a comparison. Its XML form is an optional "comparison"
    /// attribute on the condition element, and absence means Equal.
    /// </summary>
    public class ComparisonType
    {

        public enum EqualityOperator
        {
            Equal,
            Not_Equal,
            Less_Than,
            Less_Than_Or_Equal_To,
            Greater_Than,
            Greater_Than_Or_Equal_To,
        };

        private EqualityOperator m_equalityOperator;

        public ComparisonType()
        {
            m_equalityOperator = EqualityOperator.Equal;
        }

        public EqualityOperator Operator
        {
            get { return m_equalityOperator; }
            set { m_equalityOperator = value; }
        }

        /// <summary>
        /// Enum.Parse runs with ignoreCase true, so "LESS_THAN" and "less_than" both give
        /// Less_Than. Any parse failure is rethrown as a plain Exception naming the text.
        /// </summary>
        public static ComparisonType FromString(string value)
        {
            ComparisonType result = new ComparisonType();
            try
            {
                result.Operator = (EqualityOperator)Enum.Parse(typeof(EqualityOperator), value, true);
            }
            catch (Exception)
            {
                throw new Exception( "Failed to parse comparison type " + value );
            }
            return result;
        }

        /// <summary>
        /// Equal is the default and is never written. Other operators are written lower-cased, for
        /// example Greater_Than_Or_Equal_To becomes "greater_than_or_equal_to", which Import reads
        /// back because parsing ignores case.
        /// </summary>
        public void Export( XmlDocument document, XmlNode parent )
        {
            if ( EqualityOperator.Equal != m_equalityOperator )
            {
                XmlHelper.AddAttribute( document, parent, "comparison", m_equalityOperator.ToString().ToLower() );
            }
        }

        /// <summary>
        /// A missing "comparison" attribute yields Equal. A present but unknown value throws
        /// through FromString.
        /// </summary>
        public static ComparisonType Import( XmlNode node, Repertoire repertoire )
        {
            ComparisonType result = new ComparisonType();
            XmlAttribute comparisonTypeAttribute = node.Attributes["comparison"];
            if (comparisonTypeAttribute != null)
            {
                result = ComparisonType.FromString(comparisonTypeAttribute.Value);
            }
            return result;
        }
    }
}
