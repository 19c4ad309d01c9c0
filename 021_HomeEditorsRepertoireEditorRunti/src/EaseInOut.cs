/*
 * Describes an ease-in or ease-out as a curve shape plus an optional duration, stored as an
 * element named after the direction. Export lower-cases the curve name and turns underscores into
 * hyphens, so s_curve becomes s-curve. Import swaps hyphens back to underscores before a
 * case-insensitive parse.
 */
using System;
using System.Xml;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class EaseInOut
	{
		public enum EaseDirection
		{ 
			ease_in,
			ease_out
		}

		public enum CurveType
		{
			linear,
			s_curve
		}

		// This is the type of easement to use
		private CurveType m_curve;
		// This is the duration to ease over, a generic duration can be used by the Rig here
		private Duration m_duration;
		// Easing in or out
		private EaseDirection m_direction;

		public EaseInOut(EaseDirection direction)
		{
			m_curve = CurveType.linear;
			m_duration = null;
			m_direction = direction;
		}

		/// <summary>
		/// Unlike Import, this parse is case-sensitive and does not map hyphens, so "s-curve"
		/// throws here while "s_curve" works.
		/// </summary>
		public static CurveType CurveTypeFromString(string value)
		{
			return (CurveType)Enum.Parse(typeof(CurveType), value);
		}

		public CurveType Curve
		{
			get { return m_curve; }
			set { m_curve = value; }
		}

		public Duration Duration
		{
			get { return m_duration; }
			set { m_duration = value; }
		}

		public EaseDirection Direction
		{
			get { return m_direction; }
			set { m_direction = value; }
		}

		public void Export(XmlDocument document, XmlNode parent)
		{
			// The element name is the enum member's name, ease_in or ease_out, which Import parses
			// back from node.Name.
			XmlNode ease = Helpers.XmlHelper.CreateAndAddChildElement(document, parent, m_direction.ToString());

			Helpers.XmlHelper.WriteChildElementInnerText(document, ease, "curve", m_curve.ToString().Replace('_', '-').ToLower());

			if (m_duration != null)
			{
				m_duration.Export(document, ease);
			}
		}

		public static EaseInOut Import(XmlNode node, Repertoire repertoire)
		{
			// Case-sensitive parse, so the element must be named exactly ease_in or ease_out or
			// this throws.
			EaseInOut.EaseDirection direction = (EaseInOut.EaseDirection)Enum.Parse(typeof(EaseInOut.EaseDirection), node.Name);
			EaseInOut ease = new EaseInOut(direction);

			// A missing curve child defaults to linear.
			string curveString = Helpers.XmlHelper.ReadChildElementInnerText("curve", node, CurveType.linear.ToString());
			ease.Curve = (CurveType)Enum.Parse(typeof(CurveType), curveString.Replace('-', '_'), true);

			XmlNode durationNode = Helpers.XmlHelper.GetChildNode(node, "duration");

			if (durationNode != null)
			{
				ease.Duration = Duration.Import(durationNode, repertoire);
			}

			return ease;
		}
	}
}
