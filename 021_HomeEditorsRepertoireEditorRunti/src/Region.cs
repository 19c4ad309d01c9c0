/*
 * Represents a language region such as en or en-US, together with its contexts, stored as a REGION
 * element with a name attribute and CONTEXT children. Export writes the name as ToString joins it,
 * language and country separated by a hyphen. Import splits the name back into those parts and
 * imports each context in document order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class Region
	{
		public Region( string language, string country )
		{
			m_language = language;
			m_country = country;
			m_context = new List<Context>();
		}

		public Region( string language )
		{
			m_language = language;
			m_country = string.Empty;
			m_context = new List<Context>();
		}

		// Properties
		public List<Context> Contexts
		{
			get { return m_context; }
			set { m_context = value; }
		}

		public string Language
		{
			get { return m_language; }
			set { m_language = value; }
		}

		public string Country
		{
			get { return m_country; }
			set { m_country = value; }
		}

		// Methods
		public override string ToString()
		{
			StringBuilder b = new StringBuilder();
			b.Append( m_language );
			// An empty country leaves just the language, so Region("en") gives "en" and
			// Region("en", "US") gives "en-US".
			if ( !string.IsNullOrEmpty( m_country ) )
			{
				b.AppendFormat( "-{0}", m_country );
			}

			return b.ToString();
		}

		public static Region Import( XmlNode node, Repertoire repertoire )
		{
			// A node not named REGION returns null, and its contents are ignored.
			Region region = null;

			if ( node.Name == "REGION" )
			{
				XmlAttribute nameAttribute = node.Attributes[ "name" ];
				if ( nameAttribute == null )
				{
					throw new Exception( "Failed to import emote region, name attribute expected" );
				}

				string regionName = nameAttribute.Value;
				region = new Region( regionName );
				// A name with no hyphen is kept whole as the language; "en-US" becomes language en
				// and country US, while "a-b-c" splits into three parts and is rejected.
				if ( regionName.Contains( "-" ) )
				{
					string[] parts = regionName.Split( '-' );
					if ( parts.Length != 2 )
					{
						throw new Exception( "Failed to import emote region, could not parse country/region" );
					}

					region = new Region( parts[ 0 ], parts[ 1 ] );
				}

				List<XmlNode> contexts = XmlHelper.GetChildNodes( node, "CONTEXT" );
				foreach ( XmlNode contextNode in contexts )
				{
					region.Contexts.Add( Context.Import( contextNode, repertoire ) );
				}
			}

			return region;
		}

		public void Export( XmlDocument document, XmlNode parent )
		{
			XmlNode regionNode = XmlHelper.CreateAndAddChildElement( document, parent, "REGION" );
			XmlHelper.AddAttribute( document, regionNode, "name", ToString() );

			foreach ( Context context in m_context )
			{
				context.Export( document, regionNode );
			}
		}

		// Members
		private string m_language;
		private string m_country;
		private List<Context> m_context;
	}
}
