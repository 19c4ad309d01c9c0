/*
 * Represents one named state holding its locomotions, conditions, animations, optional duration,
 * output and optional ease-in and ease-out. The copy constructor deep-copies each child through
 * that child's own copy constructor, while ParseXml and ValidateData gather messages from every
 * child in one local PluginResult labelled with the state name. WriteXml marks the state as a
 * locomotion state when it has any locomotions, and writes children in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Plugin;

namespace Home.Anim.Repertoire {
	public class State : RepertoireNode {
		public string                   	Name;
		public List<Locomotion>				Locomotions;
		public List<Condition>          	Conditions;
		public List<Animation>     			Animations;
		public Duration                 	StateDuration;
		public Output						OutputItems;
		public EaseInOut					EaseIn;
		public EaseInOut					EaseOut; 

		/// <summary>
		/// OutputItems starts as an empty Output, while duration and easing start as null and are
		/// optional.
		/// </summary>
		public State()
		{
			Name = null;
			Locomotions = new List<Locomotion>();
            Conditions = new List<Condition>();
			Animations = new List<Animation>();
            StateDuration = null;
			OutputItems = new Output();
			EaseIn = null;
			EaseOut = null;
		}

		/// <summary>
		/// Every child is rebuilt, so the copy shares no child objects with the source.
		/// </summary>
		public State(State s) : this()
		{
			if(s != null) {
				Name = s.Name;

				foreach(Locomotion l in s.Locomotions) {
					Locomotions.Add(new Locomotion(l));
				}

				foreach(Condition c in s.Conditions) {
					Conditions.Add(new Condition(c));
				}

				foreach(Animation a in s.Animations) {
					Animations.Add(new Animation(a));
				}

				if(s.StateDuration != null) {
					StateDuration = new Duration(s.StateDuration);
				}

				if(s.OutputItems != null) {
					OutputItems = new Output(s.OutputItems);
				}

				if(s.EaseIn != null) {
					EaseIn = new EaseInOut(s.EaseIn);
				}
				
				if(s.EaseOut != null) {
					EaseOut = new EaseInOut(s.EaseOut);
				}
			}
		}

		internal static State ParseXml(XmlNode stateNode, PluginResult result)
		{
			PluginResult result2 = new PluginResult();
			State s = new State();

			s.Locomotions  	= RepertoireSerializer.ParseElementList<Locomotion>("locomotion", stateNode, null, result2);
			s.Name	   		= RepertoireSerializer.ParseElement<string>("name", stateNode, null, result2);
			s.Conditions	= RepertoireSerializer.ParseContainedElementList<Condition>("condition", "conditions", stateNode, null, result2);
			s.StateDuration = RepertoireSerializer.ParseElement<Duration>("duration", stateNode, null, result2);
			// A missing output element yields a fresh empty Output, not null.
			s.OutputItems	= RepertoireSerializer.ParseElement<Output>("output", stateNode, new Output(), result2);
			s.EaseIn		= RepertoireSerializer.ParseElement<EaseInOut>("ease_in", stateNode, null, result2);
			s.EaseOut		= RepertoireSerializer.ParseElement<EaseInOut>("ease_out", stateNode, null, result2);
			s.Animations  	= RepertoireSerializer.ParseElementList<Animation>("animation", stateNode, null, result2);

			// Messages from every child are labelled with the state name, or "Unnamed State".
			String msgPrefix = "Unnamed State";
			if(!String.IsNullOrEmpty(s.Name))
				msgPrefix = s.Name;

			PrefixMessages(result2, msgPrefix);
			result.AddResult(result2);

			return s;
		}

		internal void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("state");
			// Any locomotion marks the whole state with type="locomotion".
			if(Locomotions.Count > 0)
				writer.WriteAttributeString("type", "locomotion");

			if(!String.IsNullOrEmpty(Name))
				RepertoireSerializer.WriteElement (Name, "name", writer);

			// Children are written as conditions, output, ease-in, ease-out, duration, animations,
			// then locomotions.
			RepertoireSerializer.WriteContainedElementList(Conditions, "conditions", writer);
			RepertoireSerializer.WriteElement (OutputItems, null, writer);
			RepertoireSerializer.WriteElement (EaseIn, null, writer);
			RepertoireSerializer.WriteElement (EaseOut, null, writer);
			RepertoireSerializer.WriteElement (StateDuration, null, writer);

			RepertoireSerializer.WriteElementList(Animations, writer);
			RepertoireSerializer.WriteElementList(Locomotions, writer);

			writer.WriteEndElement();
		}

		internal override void ValidateData(PluginResult result)
		{
			PluginResult result2 = new PluginResult();

			String msgPrefix = "Unnamed State";

            // An empty name is an error, and its message carries "Unnamed State".
            if (String.IsNullOrEmpty(Name))
            {
                result2.Error("State has no name");
            }
            else
            {
                msgPrefix = Name;
            }
            
			// Each child validates into result2, so its messages also get this state's label.
			foreach(Locomotion l in Locomotions) {
				l.ValidateData(result2);
			}

            foreach(Condition c in Conditions)
            {
                c.ValidateData(result2);
            }

            if(StateDuration != null) {
                StateDuration.ValidateData(result2);
            }

            if(OutputItems != null) {
            	OutputItems.ValidateData(result2);
            }

            if(EaseIn != null) 
            	EaseIn.ValidateData(result2);
            
            if(EaseOut != null) 
            	EaseOut.ValidateData(result2);
            
            foreach(Animation a in Animations) {
                a.ValidateData(result2);
            }

			PrefixMessages(result2, msgPrefix);
			result.AddResult(result2);
		}
	}
}
