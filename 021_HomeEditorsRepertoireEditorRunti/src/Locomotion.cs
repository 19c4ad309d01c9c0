/*
 * Stores one locomotion entry: a speed, an optional threshold and an animation resource that may
 * be flagged as a blend tree. Export writes these as threshold, speed and resource children of a
 * locomotion element. Import reads them back and supplies defaults for any that are absent.
 */
using System.Globalization;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class Locomotion
	{
		public Locomotion()
		{
			m_speed = 0.0f;
			// A negative threshold means unset: Export omits the element, and Import leaves this
			// -1 when none is present, so an unset threshold survives a round trip.
			m_threshold = -1.0f;
			m_resource = null;
			m_blendTreeResource = false;
		}

		// Properties
		public float Speed
		{
			get { return m_speed; }
			set { m_speed = value; }
		}

		public float Threshold
		{
			get { return m_threshold; }
			set { m_threshold = value; }
		}

		public string Resource
		{
			get { return m_resource; }
			set { m_resource = value; }
		}

		public bool IsBlendTreeResource
		{
			get { return m_blendTreeResource; }
			set { m_blendTreeResource = value; }
		}

		// Methods
		public void Export( XmlDocument document, XmlNode parent )
		{
			XmlNode locomotionNode = XmlHelper.CreateAndAddChildElement( document, parent, "locomotion" );
			// A threshold of exactly 0 still counts as set and is written as "0", while -1 writes
			// nothing.
			if ( m_threshold >= 0.0f )
			{
				// ToString and float.Parse use the invariant culture, so files read back the same
				// under any decimal separator.
				XmlHelper.WriteChildElementInnerText( document, locomotionNode, "threshold", m_threshold.ToString( CultureInfo.InvariantCulture ) );
			}

			XmlHelper.WriteChildElementInnerText( document, locomotionNode, "speed", m_speed.ToString( CultureInfo.InvariantCulture ) );
			XmlNode resourceNode = XmlHelper.WriteChildElementInnerText( document, locomotionNode, "resource", m_resource );
			// The blend_tree attribute is only written when true, and Import treats its absence as
			// false, so false needs no marker.
			if ( m_blendTreeResource )
			{
				XmlHelper.AddAttribute( document, resourceNode, "blend_tree", "true" );
			}
		}

		public static Locomotion Import( XmlNode node, Repertoire repertoire )
		{
			Locomotion loco = new Locomotion();
			XmlNode thresholdNode = XmlHelper.GetChildNode( node, "threshold" );
			if ( thresholdNode != null )
			{
				loco.Threshold = float.Parse( thresholdNode.InnerText, CultureInfo.InvariantCulture );
			}

			// Missing speed reads as 0 and missing resource as empty; a missing blend_tree attribute
			// leaves IsBlendTreeResource false after import.
			loco.Speed = float.Parse( XmlHelper.ReadChildElementInnerText( "speed", node, "0" ), CultureInfo.InvariantCulture );
			loco.Resource = XmlHelper.ReadChildElementInnerText( "resource", node, string.Empty );
			XmlNode resourceNode = XmlHelper.GetChildNode( node, "resource" );
			// The resource element is fetched again because ReadChildElementInnerText yields only
			// its text; the null checks let a missing element or attribute read as false.
			XmlAttribute blendTreeAttribute = ( resourceNode != null && resourceNode.Attributes != null ) ? resourceNode.Attributes["blend_tree"] : null;
			loco.IsBlendTreeResource = blendTreeAttribute != null && blendTreeAttribute.Value == "true";

			return loco;
		}

		// Members
		private float m_speed;
		private float m_threshold;
		private string m_resource;
		private bool m_blendTreeResource;
	}
}
