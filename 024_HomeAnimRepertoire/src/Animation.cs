/*
 * Holds one animation entry: its kind, its resource and an override_duration flag, with a copy
 * constructor, XML reading and writing, and a resource check. ParseXml gathers messages in a local
 * PluginResult, labels them with the resource or "Unnamed Animation", then hands them to the
 * caller's result. WriteXml leaves out override_duration when it equals ParseXml's default.
 */
using System;
using System.Xml;
using Home.Plugin;

namespace Home.Anim.Repertoire
{
	public class Animation : RepertoireNode
	{
		public enum AnimationType {
			SKELETAL,
			BLENDSHAPE,
		}

		public  AnimationType        Type;
		public  String               Resource;
		public	bool				 OverrideDuration;
	
		public Animation()
		{
			Type = AnimationType.SKELETAL;
			Resource = null;
			OverrideDuration = false;
		}

		/// <summary>
		/// A null source leaves the defaults set by the parameterless constructor.
		/// </summary>
		public Animation(Animation a) : this()
		{
			if(a != null) {
				Type = a.Type;
				Resource = a.Resource;
				OverrideDuration = a.OverrideDuration;
			}
		}

		internal static Animation ParseXml(XmlNode animationNode, PluginResult result)
		{
			PluginResult result2 = new PluginResult();

			Animation a = new Animation();

			a.OverrideDuration = RepertoireSerializer.ParseAttribute<bool>("override_duration", animationNode, false, result2);
			a.Type = RepertoireSerializer.ParseElement<AnimationType>("type", animationNode, AnimationType.SKELETAL, result2);

			a.Resource = RepertoireSerializer.ParseElement<string>("resource", animationNode, null, result2);

			String msgPrefix = "Unnamed Animation";
			
			if(!String.IsNullOrEmpty(a.Resource))
				msgPrefix = a.Resource;

			PrefixMessages(result2, msgPrefix);
			result.AddResult(result2);

			return a;
		}

		internal void WriteXml(XmlWriter writer) {
			writer.WriteStartElement("animation");

			// Written only when true, because ParseXml falls back to false when the attribute is
			// absent.
			if(OverrideDuration)
				writer.WriteAttributeString("override_duration", "true");

			// BLENDSHAPE is written in mixed case as "blendShape"; other kinds are lowercased, so
			// SKELETAL becomes "skeletal".
			if(Type == AnimationType.BLENDSHAPE) {
				RepertoireSerializer.WriteElement ("blendShape", "type", writer);
			}
			else {
				RepertoireSerializer.WriteElement (Type.ToString().ToLower(), "type", writer);
			}
			
			RepertoireSerializer.WriteElement (Resource, "resource", writer);

			writer.WriteEndElement();
		}

		internal override void ValidateData(PluginResult result)
		{
			PluginResult result2 = new PluginResult();

			if(String.IsNullOrEmpty(Resource)) {
				result2.Error("Animation has no resource");
			}

			result.AddResult(result2);
		}	
	}
}
