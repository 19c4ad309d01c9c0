/*
 * Wraps the repertoire value used as a duration and maps it to a duration element. A NumberValue
 * is stored as bare inner text; any other value exports itself. On import, a type attribute picks
 * the value type.
 */
using System.Xml;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class Duration
	{
		// This is the generic value of the easement over time
		private RepertoireValue m_value;

		public Duration()
		{
			m_value = null;
		}

		public RepertoireValue Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		public void Export(XmlDocument document, XmlNode parent)
		{
			XmlNode duration = Helpers.XmlHelper.CreateAndAddChildElement(document, parent, "duration");

			// This is an exact type match, so only NumberValue itself takes the bare-text path.
			if (m_value.GetType() == typeof(NumberValue))
			{
				NumberValue number = m_value as NumberValue;
				duration.InnerText = number.Value.ToString();
			}
			else
			{
				m_value.Export(document, duration);
			}
		}

		public static Duration Import(XmlNode node, Repertoire repertoire)
		{
			RepertoireConfig registry = RepertoireConfig.GetInstance();

			Duration duration = new Duration();

			XmlAttribute typeAttribute = node.Attributes["type"];

			// Without a type attribute, the whole inner text is parsed as a number, which matches
			// how Export writes a NumberValue.
			if (typeAttribute != null)
			{
				duration.Value = RepertoireValueTypes.CreateValueTypeInstance(registry.GetValueTypes(), typeAttribute.Value);
				duration.Value.Import(node, repertoire);
			}
			else
			{
				// This is a bit hacky, enforcing the inner text just to be a number
				NumberValue number = new NumberValue();
				number.Initialise(node.InnerText);
				duration.Value = number;
			}

			return duration;
		}
	}
}
