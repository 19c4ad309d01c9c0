/*
 * Maps type names such as "integer" or "number:range" to value classes, creates instances by name,
 * and lets each instance read and write itself as XML or as a comma-separated string. Import
 * builds the name-to-class table. CreateValueTypeInstance looks a name up in that table and
 * constructs the class through its parameterless constructor. The returned value's Import, Export,
 * Initialise and ToString then move data in and out. Three generic bases share the XML handling: a
 * single value, an inclusive min/max pair and a list of choices, and each concrete class fixes the
 * element type and the name that the XML type attribute must match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Helpers;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class RepertoireValueTypes
    {
        /// <summary>
        /// Uses the indexer rather than Add, so registering a name twice keeps the last type
        /// instead of throwing; the constraint admits only RepertoireValue subclasses.
        /// </summary>
        static void RegisterValueType<T> (Dictionary<string, Type> repertoireValues, string name) where T : RepertoireValue
        {
            repertoireValues[name] = typeof(T);
        }

        /// <summary>
        /// Builds a fresh table on every call with ten entries: four plain types, two ranges and
        /// four selections. Each key is the same string that class passes to its base constructor,
        /// which the XML Import later checks against the type attribute.
        /// </summary>
        public static Dictionary<string, Type> Import()
        {
            var repertoireValues = new Dictionary<string, Type>();

            RegisterValueType<IntegerValue>(repertoireValues, "integer");
            RegisterValueType<NumberValue>(repertoireValues, "number");
			RegisterValueType<StringValue>(repertoireValues, "string");
			RegisterValueType<BooleanValue>(repertoireValues, "boolean");

			RegisterValueType<IntegerRangeValue>(repertoireValues, "integer:range");
			RegisterValueType<NumberRangeValue>(repertoireValues, "number:range");

			RegisterValueType<IntegerSelectionValue>(repertoireValues, "integer:selection");
			RegisterValueType <NumberSelectionValue>(repertoireValues, "number:selection");
			RegisterValueType<StringSelectionValue>(repertoireValues, "string:selection");
			RegisterValueType<BooleanSelectionValue>(repertoireValues, "boolean:selection");

            return repertoireValues;
        }

        /// <summary>
        /// Copies the keys into a new list, so callers can change the list without touching the
        /// table; the order is whatever the dictionary enumerates.
        /// </summary>
        public static List<string> GetRegisteredValueNames(Dictionary<string, Type> repertoireValues)
        {
            List<string> names = new List<string>();
            names.AddRange(repertoireValues.Keys);

            return names;
        }

        /// <summary>
        /// Example: "integer:range" yields a new IntegerRangeValue with min and max both 0. A name
        /// missing from the table leaves value null and reaches the throw, so callers get an
        /// exception, never null.
        /// </summary>
        public static RepertoireValue CreateValueTypeInstance(Dictionary<string, Type> repertoireValues, string name)
        {
            RepertoireValue value = null;

            if (repertoireValues.ContainsKey(name))
                value = (RepertoireValue)Activator.CreateInstance(repertoireValues[name]);

            if (value == null)
                throw new Exception("Failed to create value from name " + name);

            return value;
        }
    }

    /// <summary>
    /// Root of every value type: holds the type name that is written to, and checked against, the
    /// XML type attribute, and declares the four conversions each subclass must supply.
    /// </summary>
    public abstract class RepertoireValue
    {
        protected string m_name;

        public RepertoireValue(string name) { m_name = name; }

        public string Name { get { return m_name; } set { m_name = value; } }

        public abstract string ToString();
        public abstract void Initialise(string value);
        public abstract void Import(XmlNode node, Repertoire repertoire);
        public abstract void Export(XmlDocument document, XmlNode parent);
    }

    /// <summary>
    /// Base for single-value types; m_value starts at the default of T (0, 0.0 or false), and
    /// StringValue replaces the null default with an empty string.
    /// </summary>
    public abstract class BasicValueType<T> : RepertoireValue
    {
        protected T m_value;

        public BasicValueType(string name) : base(name) { m_value = default(T); }

        public T Value { get { return m_value; } set { m_value = value; } }

        /// <summary>
        /// Requires a type attribute equal to this instance's name, using a case-sensitive compare,
        /// so a node written by another value class is rejected before any text is read; the
        /// element's own inner text is then converted to T.
        /// </summary>
        public override void Import(XmlNode node, Repertoire repertoire)
        {
            XmlAttribute typeAttr = node.Attributes["type"];

            if (typeAttr == null)
                throw new Exception("Failed to load basic value type, expected type attribute");

            if (string.Compare(typeAttr.Value, m_name) != 0)
                throw new Exception("Value type import mismatch");

            m_value = TypeConverterHelper.ConvertFromstring<T>(node.InnerText);
        }

        /// <summary>
        /// Writes the type attribute and puts the value in the node's own inner text, not in a
        /// child element, which is the shape Import reads back.
        /// </summary>
        public override void Export(XmlDocument document, XmlNode parent)
        {
            XmlHelper.AddAttribute(document, parent, "type", m_name);
            parent.InnerText = m_value.ToString();
        }
    }

    /// <summary>
    /// Base for inclusive min/max pairs; both bounds start at the default of T, and nothing here
    /// keeps min at or below max.
    /// </summary>
    public abstract class RangedValueType<T> : RepertoireValue
    {
        protected T m_min; //Inclusive
        protected T m_max; //Inclusive

        public RangedValueType(string name) : base(name) { m_min = default(T); m_max = default(T); }

        public T Min { get { return m_min; } set { m_min = value; } }
        public T Max { get { return m_max; } set { m_max = value; } }

        /// <summary>
        /// Runs the same type-attribute check as the single-value base, then reads the first
        /// element child as min and the second as max, by position.
        /// </summary>
        public override void Import(XmlNode node, Repertoire repertoire)
        {
            XmlAttribute typeAttr = node.Attributes["type"];

            if (typeAttr == null)
                throw new Exception("Failed to load basic value type, expected type attribute");

            if (string.Compare(typeAttr.Value, m_name) != 0)
                throw new Exception("Value type import mismatch");

            //Read a list of child elements, expecting min, max
            List<XmlNode> childNodes = XmlHelper.GetChildNodes(node, "element");

            // Example: one or three element children throw here, before either bound is changed.
            if (childNodes.Count != 2)
                throw new Exception("Range value type expects 2 child elements");

            m_min = TypeConverterHelper.ConvertFromstring<T>(childNodes[0].InnerText);
            m_max = TypeConverterHelper.ConvertFromstring<T>(childNodes[1].InnerText);
        }

        /// <summary>
        /// Writes min and then max as two element children; the order matters because Import
        /// assigns by position.
        /// </summary>
        public override void Export(XmlDocument document, XmlNode parent)
        {
            XmlHelper.AddAttribute(document, parent, "type", m_name);
            XmlNode minNode = XmlHelper.CreateAndAddChildElement(document, parent, "element");
            minNode.InnerText = m_min.ToString();
            XmlNode maxNode = XmlHelper.CreateAndAddChildElement(document, parent, "element");
            maxNode.InnerText = m_max.ToString();
        }
    }

    /// <summary>
    /// Base for lists of allowed choices; the list is created in the constructor and has no setter,
    /// so callers change it in place through Value.
    /// </summary>
    public abstract class SelectionValueType<T> : RepertoireValue
    {
        protected List<T> m_value;

        public SelectionValueType(string name) : base(name) { m_value = new List<T>(); }

        public List<T> Value { get { return m_value; } }

        /// <summary>
        /// Checks the type attribute, requires at least one element child, and converts each child
        /// in document order.
        /// </summary>
        public override void Import(XmlNode node, Repertoire repertoire)
        {
            XmlAttribute typeAttr = node.Attributes["type"];

            if (typeAttr == null)
                throw new Exception("Failed to load basic value type, expected type attribute");

            if (string.Compare(typeAttr.Value, m_name) != 0)
                throw new Exception("Value type import mismatch");

            //Read a list of child elements
            List<XmlNode> childNodes = XmlHelper.GetChildNodes(node, "element");

            if (childNodes.Count == 0)
                throw new Exception("Selection value type expects at least one child element");

            foreach(XmlNode childNode in childNodes)
            {
                // Entries are appended to whatever the list already holds, so importing into a
                // non-empty instance extends it.
                m_value.Add(TypeConverterHelper.ConvertFromstring<T>(childNode.InnerText));
            }
        }

        /// <summary>
        /// Writes one element child per entry; an empty list writes only the type attribute.
        /// </summary>
        public override void Export(XmlDocument document, XmlNode parent)
        {
            XmlHelper.AddAttribute(document, parent, "type", m_name);
            
            foreach(T selection in m_value)
            {
                XmlNode childNode = XmlHelper.CreateAndAddChildElement(document, parent, "element");
                childNode.InnerText = selection.ToString();
            }
        }
    }

    public class IntegerValue : BasicValueType<int>
    {
        public IntegerValue() : base("integer") { }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}", m_value.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// TryParse yields 0 on failure, so "42" gives 42 while "abc" or "4.2" gives 0; the old
        /// value is overwritten either way.
        /// </summary>
        public override void Initialise(string value)
        {
            int val = 0;
            int.TryParse(value, out val);
            m_value = val;
        }
    }

    public class NumberValue : BasicValueType<float>
    {
        public NumberValue() : base("number") { }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}", m_value.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Follows the same rule as the integer version: text that float.TryParse rejects becomes
        /// 0.
        /// </summary>
        public override void Initialise(string value)
        {
            float val = 0.0f;
            float.TryParse(value, out val);
            m_value = val;
        }
    }

	public class StringValue : BasicValueType<string>
	{
		public StringValue() : base("string") { m_value = string.Empty; }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0}", m_value.ToString());
			return sb.ToString();
		}

		/// <summary>
		/// Takes only input with no comma: "abc" becomes the value, while "a,b" splits into two
		/// pieces and leaves the current value unchanged.
		/// </summary>
		public override void Initialise(string value)
		{
            // Check for comma deliniated list
            string[] values = value.Split(new char[] { ',' } );
            
            if (values.Length == 1)
            {
                m_value = values[0];
            }
		}
	}

    public class BooleanValue : BasicValueType<bool>
    {
        public BooleanValue() : base("boolean") { }

        /// <summary>
        /// Overrides the base export to lower-case the text, because bool.ToString gives "True" or
        /// "False"; a true value is written as "true".
        /// </summary>
        public override void Export(XmlDocument document, XmlNode parent)
        {
            XmlHelper.AddAttribute(document, parent, "type", m_name);
            parent.InnerText = m_value.ToString().ToLower();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}", m_value.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "True" but not "1" or "yes", which become false; input
        /// containing a comma leaves the value unchanged.
        /// </summary>
        public override void Initialise(string value)
        {
            // Check for comma deliniated list
            string[] values = value.Split(new char[] { ',' });

            if (values.Length == 1)
            {
                bool val = false;

                bool.TryParse(values[0], out val);
                m_value = val;
            }
        }
    }

    public class IntegerRangeValue : RangedValueType<int>
    {
		public IntegerRangeValue() : base("integer:range") { }

		/// <summary>
		/// Produces "min,max", the same shape Initialise parses, so a range from 3 to 7 gives
		/// "3,7".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0},{1}", m_min.ToString(), m_max.ToString());
			return sb.ToString();
		}

		/// <summary>
		/// Uses input only when it splits into exactly two pieces: "3,7" sets min 3 and max 7,
		/// "a,7" sets min 0 and max 7, and "3" or "1,2,3" leaves both bounds as they were.
		/// </summary>
		public override void Initialise(string value)
		{
            // Check for comma deliniated list
            string[] values = value.Split(new char[] { ',' });
            
            if (values.Length == 2)
            {
                int minVal = 0;
                int.TryParse(values[0], out minVal);
                int maxVal = 0;
                int.TryParse(values[1], out maxVal);

                m_min = minVal;
                m_max = maxVal;
            }
		}
    }

    public class NumberRangeValue : RangedValueType<float>
    {
		public NumberRangeValue() : base("number:range") { }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0},{1}", m_min.ToString(), m_max.ToString());
			return sb.ToString();
		}

		/// <summary>
		/// Follows the same rules as the integer range, using floats; a piece that fails to parse
		/// becomes 0.
		/// </summary>
		public override void Initialise(string value)
		{
            // Check for comma deliniated list
            string[] values = value.Split(new char[] { ',' });

            if (values.Length == 2)
            {
                float minVal = 0.0f;
                float.TryParse(values[0], out minVal);
                float maxVal = 0.0f;
                float.TryParse(values[1], out maxVal);

                m_min = minVal;
                m_max = maxVal;
            }
		}
    }

    public class IntegerSelectionValue : SelectionValueType<int>
    {
		public IntegerSelectionValue() : base("integer:selection") { }

		/// <summary>
		/// Joins entries with commas and trims the trailing one, so entries 1 and 2 give "1,2" and
		/// an empty list gives an empty string.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (int val in Value)
			{
				sb.AppendFormat("{0},", val);
			}
            // The length check skips the trim when no entry was written.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
			return sb.ToString();
		}

		/// <summary>
		/// Appends one entry per comma piece without clearing the list: "1,x,3" adds 1, 0 and 3,
		/// and an empty string still adds a single 0, because Split returns one empty piece.
		/// </summary>
		public override void Initialise(string value)
		{
            // Recieved comma deliniated list
            string[] values = value.Split(new char[] { ',' });

            foreach(string val in values)
            {
                int intVal = 0;
                int.TryParse(val, out intVal);
                m_value.Add(intVal);
            }
		}
    }

    public class NumberSelectionValue : SelectionValueType<float>
    {
		public NumberSelectionValue() : base("number:selection") { }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (float item in Value)
			{
				float val = item;
				sb.AppendFormat("{0},", val);
			}
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
			return sb.ToString();
		}

		/// <summary>
		/// Works like the integer selection: each piece is parsed and appended, and a piece that
		/// fails to parse becomes 0.
		/// </summary>
		public override void Initialise(string value)
		{
            // Recieved comma deliniated list
            string[] values = value.Split(new char[] { ',' });

            foreach (string val in values)
            {
                float floatVal = 0.0f;
                float.TryParse(val, out floatVal);
                m_value.Add(floatVal);
            }
		}
    }

    public class StringSelectionValue : SelectionValueType<string>
    {
		public StringSelectionValue() : base("string:selection") { }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string val in Value)
			{
				sb.AppendFormat("{0},", val);
			}
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
			return sb.ToString();
		}

		/// <summary>
		/// Appends pieces exactly as split, with no trimming, so "a, b" adds "a" and " b"; an empty
		/// input adds one empty string.
		/// </summary>
		public override void Initialise(string value)
		{
            // Recieved comma deliniated list
            string[] values = value.Split(new char[] { ',' });

            foreach (string val in values)
            {
                m_value.Add(val);
            }
		}
    }

    public class BooleanSelectionValue : SelectionValueType<bool>
    {
		public BooleanSelectionValue() : base("boolean:selection") { }

		/// <summary>
		/// Writes "True" or "False" with capitals; Initialise can read these back because
		/// bool.TryParse ignores case.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (bool val in Value)
			{
                sb.AppendFormat("{0},", val.ToString());
			}
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
			return sb.ToString();
		}

		/// <summary>
		/// Each piece that bool.TryParse rejects, such as "1", is appended as false.
		/// </summary>
		public override void Initialise(string value)
		{
            // Recieved comma deliniated list
            string[] values = value.Split(new char[] { ',' });

            foreach (string val in values)
            {
                bool boolVal = false;
                bool.TryParse(val, out boolVal);
                m_value.Add(boolVal);
            }
		}
    }
}
