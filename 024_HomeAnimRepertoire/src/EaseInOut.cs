/*
 * Describes an ease-in or ease-out as a curve shape with an optional Duration. The element name
 * alone decides the direction, which the InOut flag keeps and WriteXml reproduces, and messages
 * are labelled "EaseIn" or "EaseOut" to match.
 */
using System;
using System.Xml;
using Home.Plugin;

namespace Home.Anim.Repertoire
{
	public class EaseInOut : RepertoireNode {
		public enum CurveType {
			LINEAR,
			S_CURVE
		}

		public  CurveType				Curve;
		public  Duration				Duration;
		/// <summary>
		/// True means ease-in and false means ease-out.
		/// </summary>
		public  bool					InOut;

		public EaseInOut() {
			Curve = CurveType.LINEAR;
			Duration = null;
            InOut = false;
		}
	
		public EaseInOut(EaseInOut e) : this() {
			if(e != null) {
				Curve = e.Curve;
				
				if(e.Duration != null)
					Duration = new Duration(e.Duration);
				
				InOut = e.InOut;
			}
		}

		internal static EaseInOut ParseXml(XmlNode easeNode, PluginResult result) {
			PluginResult result2 = new PluginResult();

			EaseInOut ease = new EaseInOut();
			// Any element name other than "ease_in", including "ease_out", gives false.
			ease.InOut = easeNode.Name == "ease_in";
			ease.Curve = RepertoireSerializer.ParseElement<CurveType>("curve", easeNode, CurveType.LINEAR, result2);
			ease.Duration = RepertoireSerializer.ParseElement<Duration>("duration", easeNode, null, result2);

			String msgPrefix = "EaseIn";

			if(!ease.InOut)
				msgPrefix = "EaseOut";

			PrefixMessages(result2, msgPrefix);
			result.AddResult(result2);

			return ease;
		}

		internal void WriteXml(XmlWriter writer)
		{
			if(InOut)
				writer.WriteStartElement("ease_in");
			else
				writer.WriteStartElement("ease_out");

			// S_CURVE is written as "s-curve" and LINEAR as "linear".
			RepertoireSerializer.WriteElement (Curve.ToString().Replace('_', '-').ToLower(), "curve", writer);
			RepertoireSerializer.WriteElement (Duration, null, writer);

			writer.WriteEndElement();
		}

		internal override void ValidateData(PluginResult result) {
			PluginResult result2 = new PluginResult();

			// Unlike the copy constructor, which accepts a missing Duration, validation reports
			// one as an error.
			if(Duration == null) {
				result2.Error("No duration was specified");
			}
			else {
				Duration.ValidateData(result2);
			}

			String msgPrefix = "EaseIn";

			if(!InOut)
				msgPrefix = "EaseOut";

			PrefixMessages(result2, msgPrefix);
			result.AddResult(result2);
		}

		
	}
}
