/*
 * Describes one locomotion entry by speed, optional threshold, resource and animation kind.
 * ParseXml reads threshold, speed and resource, labels messages "Locomotion", and WriteXml writes
 * threshold only when it holds a value. ValidateData requires a resource.
 */
using System;
using System.Xml;
using Home.Plugin;

namespace Home.Anim.Repertoire
{
	public class Locomotion : RepertoireNode
	{
		public float                    Speed;
		/// <summary>
		/// Starts at 0 rather than null, so the threshold element is written unless a caller sets
		/// it to null.
		/// </summary>
		public float?                   Threshold;
		public String                   Resource;
		public Animation.AnimationType 	AnimationType;

		public Locomotion()
		{
			Speed = 0.0f;
			Threshold = 0.0f;
			Resource = null;
			AnimationType = Animation.AnimationType.SKELETAL;
		}

		public Locomotion(Locomotion l) : this()
		{
			if(l != null) {	
	            Speed = l.Speed;
	            Threshold = l.Threshold;
	            Resource = l.Resource;
	            AnimationType = l.AnimationType;
			}
		}

        internal static Locomotion ParseXml(XmlNode locomotionNode, PluginResult result)
        {
			PluginResult result2 = new PluginResult();

			Locomotion l = new Locomotion();

			// ParseElement supplies 0.0f when the element is absent, so a parsed Threshold always
			// holds a value.
			l.Threshold     = RepertoireSerializer.ParseElement<float>("threshold", locomotionNode, 0.0f, result2);
			l.Speed         = RepertoireSerializer.ParseElement<float>("speed", locomotionNode, 0.0f, result2);
			l.Resource      = RepertoireSerializer.ParseElement<string>("resource", locomotionNode, null, result2);

			PrefixMessages(result2, "Locomotion");
			result.AddResult(result2);

			return l;
        }
        
        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("locomotion");

            if(Threshold != null) {
            	RepertoireSerializer.WriteElement (Threshold.Value, "threshold", writer);
            }

			RepertoireSerializer.WriteElement (Speed, "speed", writer);
			RepertoireSerializer.WriteElement (Resource, "resource", writer);
            
            writer.WriteEndElement();
        }

		internal override void ValidateData(PluginResult result)
		{
			PluginResult result2 = new PluginResult();

			// A null or empty resource is an error.
			if(String.IsNullOrEmpty(Resource)) {
				result2.Error("No resource specified");
			}

			PrefixMessages(result2, "Locomotion");
			result.AddResult(result2);
		}
	}
}
