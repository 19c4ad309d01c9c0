/*
 * Models one condition, or a group of nested conditions, that compares a source value with one or
 * more target values. ParseXml builds it from a condition element, WriteXml writes it back in the
 * same element layout, and ToString renders a readable sentence. A condition with nested
 * conditions becomes a group, and its type, source and target fields are then neither parsed nor
 * written. Parsing returns null, after passing its messages to the caller, when the type element,
 * the compare_to element or a two-value range is missing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Plugin;

namespace Home.Anim.Repertoire
{
	public class Condition : RepertoireNode
	{
		public enum ComparisonType {
            EQUAL,
            NOT_EQUAL,
            LESS_THAN,
            LESS_THAN_OR_EQUAL_TO,
            GREATER_THAN,
            GREATER_THAN_OR_EQUAL_TO
        }

		public enum ConditionType {
            COMPARE_VALUE,
            COMPARE_REGISTER,
            COMPARE_PREVIOUS_STATE,
            COMPARE_PREVIOUS_BEHAVIOUR,
            COMPARE_CURRENT_BEHAVIOUR,
            COMPARE_STATE_AGE,
            COMPARE_BEHAVIOUR_AGE,
            COMPARE_NETWORK_AGE
        }

        /// <summary>
        /// Range kinds keep two TargetValues (start, end), selection kinds keep any number, and the
        /// rest keep one in TargetValues[0].
        /// </summary>
        public enum ValueType {
            INTEGER,
            NUMBER,
            STRING,
            BOOLEAN,
            INTEGER_RANGE,
            NUMBER_RANGE,
            INTEGER_SELECTION,
            NUMBER_SELECTION,
            STRING_SELECTION
        }

        /// <summary>
        /// Defaults to true and is written only when false, matching the default ParseXml uses.
        /// </summary>
        public Boolean                  Link;
        /// <summary>
        /// When true, Type, SourceValue, SourceType, TargetType and TargetValues are not read or
        /// written.
        /// </summary>
        public Boolean                  IsGroup;
        public ComparisonType           Comparison;
        public ConditionType            Type;
        public String                   SourceValue;
        public ValueType                SourceType;
        public ValueType                TargetType;
        public List<String>             TargetValues;
        public List<Condition>          NestedConditions;

        /// <summary>
        /// Seeds TargetValues with one "0", so WriteXml and ToString can read TargetValues[0] on a
        /// fresh condition.
        /// </summary>
        public Condition()
        {
        	IsGroup = false;
            Link = true;
            Comparison = ComparisonType.EQUAL;
            Type = ConditionType.COMPARE_VALUE;
            SourceValue = "0";
            SourceType = ValueType.INTEGER;
            TargetType = ValueType.INTEGER;
            TargetValues = new List<string>(new string[] { "0" });
            NestedConditions = new List<Condition>();
        }

        /// <summary>
        /// Nested conditions are copied recursively, so editing the copy's tree leaves the source's
        /// tree alone.
        /// </summary>
        public Condition(Condition c) : this()
        {
        	if(c != null) {
        		Link = c.Link;
        		IsGroup = c.IsGroup;
        		Comparison = c.Comparison;
        		Type = c.Type;
	            SourceValue = c.SourceValue;
	            SourceType = c.SourceType;
	            TargetType = c.TargetType;

	            NestedConditions = new List<Condition>();

        		foreach(Condition cs in c.NestedConditions) {
        			NestedConditions.Add(new Condition(cs));
        		}

        		// The this() call has already put "0" in TargetValues; without clearing, the copy
        		// would carry that extra leading "0".
        		TargetValues.Clear();

            	foreach(String value in c.TargetValues) {
            		TargetValues.Add(value);
            	}
        	}
        }

        /// <summary>
        /// Builds a one-line description from the value text, the comparison phrase and the target
        /// text.
        /// </summary>
        public override String ToString()
        {
            String compare = "";
            String value = "";
            String comparisonValue = "";

            // Groups are shown as "(...)", whatever they contain.
            if(IsGroup)
            	return "(...)";

            if(SourceValue == null) {
                value = "(unspecified value)";
            }
            else {
                value = SourceValue;
            }
            
            switch(TargetType) {
            	// For example, TargetValues ["1", "4"] renders as "(1:4)"; any count other than
            	// two gives "(unspecified range)".
            	case ValueType.INTEGER_RANGE:
                	case ValueType.NUMBER_RANGE: {
                    	if(TargetValues.Count != 2) {
                        	compare = "(unspecified range)";
                    	}
                    	else {
                        	compare = "(" + TargetValues[0] + ":" + TargetValues[1] + ")";
                    	}
                	}
                	break;

                // For example, ["a", "b"] becomes "(a,b,", and the trailing comma is trimmed
                // before ")" is added to give "(a,b)".
                case ValueType.INTEGER_SELECTION:
                	case ValueType.NUMBER_SELECTION:
                	case ValueType.STRING_SELECTION: {
                    	if(TargetValues.Count == 0) {
                        	compare = "(unspecified selection)";
                    	}
                    	else {
		                    compare = "(";
		                    foreach(string val in TargetValues) {
		                        compare += val + ",";
		                    }

		                    compare = compare.TrimEnd(',');
		                    compare += ")";
                	    }
                	}
                	break;

            	// Scalar kinds show only the first target value.
            	default: {
            		if(TargetValues.Count == 0) {
                        compare = "(unspecified value)";
                    }
                    else {
                        compare = TargetValues[0];
                    }
            	}
            	break;
            }

            switch(Comparison) {
                case ComparisonType.EQUAL:
                    comparisonValue = " is equal to ";
                    break;
                case ComparisonType.GREATER_THAN:
                    comparisonValue = " is greater than ";
                    break;
                case ComparisonType.GREATER_THAN_OR_EQUAL_TO:
                    comparisonValue = " is greater than or equal to ";
                    break;
                case ComparisonType.LESS_THAN:
                    comparisonValue = " is less than ";
                    break;
                case ComparisonType.LESS_THAN_OR_EQUAL_TO:
                    comparisonValue = " is less than or equal to ";
                    break;
                case ComparisonType.NOT_EQUAL:
                    comparisonValue = " is not equal to ";
                    break;
                default:
                    break;
            }

            // For example, COMPARE_VALUE with SourceValue "3", GREATER_THAN and TargetValues ["5"]
            // gives "Value 3 is greater than 5"; only the value and register kinds include the
            // source value.
            switch(Type)
            {
                case ConditionType.COMPARE_REGISTER:
                    return "Register \"" + value + "\"" + comparisonValue + "\"" + compare + "\"";
                case ConditionType.COMPARE_VALUE:
                    return "Value " + value + comparisonValue + compare;
                case ConditionType.COMPARE_PREVIOUS_STATE:
                    return "Previous state" + comparisonValue + "\"" + compare + "\"";
                case ConditionType.COMPARE_PREVIOUS_BEHAVIOUR:
                    return "Previous behaviour" + comparisonValue + "\"" + compare + "\"";
                case ConditionType.COMPARE_CURRENT_BEHAVIOUR:
                    return "Current behaviour" + comparisonValue + "\"" + compare + "\"";
                case ConditionType.COMPARE_STATE_AGE:
                    return "State Age" + comparisonValue + compare;
                case ConditionType.COMPARE_BEHAVIOUR_AGE:
                    return "Behaviour age" + comparisonValue + compare;
                case ConditionType.COMPARE_NETWORK_AGE:
                    return "Network Age" + comparisonValue + compare;
                default:
                    return "";
            }
        }
		
		internal static Condition ParseXml(XmlNode conditionNode, PluginResult result)
		{
			PluginResult result2 = new PluginResult();

			Condition condition = new Condition();

			condition.Link       = RepertoireSerializer.ParseAttribute<Boolean>("link", conditionNode, true, result2);
            condition.Comparison = RepertoireSerializer.ParseAttribute<ComparisonType>("comparison", conditionNode, ComparisonType.EQUAL, result2);

            // A non-empty nested list makes this a group, and none of the type or compare_to
            // parsing below is done.
            condition.NestedConditions = RepertoireSerializer.ParseContainedElementList<Condition>("condition", "conditions", conditionNode, null, result2);
            
            if(condition.NestedConditions == null || condition.NestedConditions.Count == 0) {
        		condition.IsGroup = false;
      
        		// The union path matches any of the eight type elements and takes the first in
        		// document order.
        		XmlNode conditionTypeNode = conditionNode.SelectSingleNode("compare_value|compare_register|compare_previous_state|compare_previous_behaviour|compare_current_behaviour|compare_state_age|compare_behaviour_age|compare_network_age");

				if(conditionTypeNode == null) {
					result2.Error("could not find condition type");
					PrefixMessages(result2, "Condition");
					result.AddResult(result2);
					return null;
				}


				try {
					// The element name is parsed ignoring case, so "compare_state_age" gives
					// COMPARE_STATE_AGE.
					condition.Type = (ConditionType) Enum.Parse(condition.Type.GetType(), conditionTypeNode.Name, true);
				}
				catch {
					result2.Error("could not parse condition type");
					PrefixMessages(result2, "Condition");
					result.AddResult(result2);
					return null;			
				}

				condition.SourceType = RepertoireSerializer.ParseAttribute<ValueType>("type", conditionTypeNode, ValueType.STRING, result2);

				// The source is the first child's Value, which is its text when that child is a
				// text node; an empty element gives "".
				if(conditionTypeNode.HasChildNodes) {
					condition.SourceValue = conditionTypeNode.FirstChild.Value;
				}
				else {
					condition.SourceValue = "";
				}

				XmlNode compareToNode = conditionNode.SelectSingleNode("compare_to");
				
				if(compareToNode == null) {
					result2.Error("could not find compare_to element");
					PrefixMessages(result2, "Condition");
					result.AddResult(result2);
					return null;
				}

				condition.TargetType = RepertoireSerializer.ParseAttribute<ValueType>("type", compareToNode, ValueType.STRING, result2);

				condition.TargetValues = new List<String>();

				XmlNodeList compareToList = compareToNode.SelectNodes("element");
				
				switch(condition.TargetType) {
					case ValueType.INTEGER_RANGE:
					case ValueType.NUMBER_RANGE: {
						// A range needs exactly two element children, otherwise the whole
						// condition is dropped by returning null.
						if(compareToList.Count != 2) {
							result2.Error("Incorrect range specification");	
							PrefixMessages(result2, "Condition");
							result.AddResult(result2);
							return null;
						}

						condition.TargetValues = RepertoireSerializer.ParseElementList<String>("element", compareToNode, null, result2);
						break;
					}
					case ValueType.INTEGER_SELECTION:
					case ValueType.NUMBER_SELECTION:
					case ValueType.STRING_SELECTION: {
						condition.TargetValues = RepertoireSerializer.ParseElementList<String>("element", compareToNode, null, result2);
						break;
					}

					// A string target may be empty without error.
					case ValueType.STRING: {
						if(compareToNode.HasChildNodes) {
							condition.TargetValues.Add(compareToNode.FirstChild.Value);
						}
						else {
							condition.TargetValues.Add("");	
						}
						break;
					}

					// Integer, number and boolean targets need text; when it is missing an error
					// is recorded, but "" is still added so TargetValues[0] exists.
					default: {
						if(compareToNode.HasChildNodes) {
							condition.TargetValues.Add(compareToNode.FirstChild.Value);
						}
						else {
							result2.Error("no target value present");
							condition.TargetValues.Add("");
						}
					}
					break;
				}
            }
            else {
            	// The constructor defaults for type and values stay in place for a group.
            	condition.IsGroup = true;
            }
			
			PrefixMessages(result2, "Condition");
			result.AddResult(result2);

			return condition;
		}

		internal void WriteXml(XmlWriter writer)
		{
			if(IsGroup && NestedConditions.Count == 0) // don't write empty groups
				return;

			writer.WriteStartElement("condition");

			// EQUAL and a true link are the parse defaults, so they are omitted.
			if(Comparison != ComparisonType.EQUAL) {
				writer.WriteAttributeString("comparison", Comparison.ToString().ToLower());
			}

			if(!Link) {
				writer.WriteAttributeString("link", "false");
			}

			// Nested conditions go first, inside a conditions container, before any type element.
			RepertoireSerializer.WriteContainedElementList(NestedConditions, "conditions", writer);

			if(!IsGroup) {
				switch(Type) {
					case ConditionType.COMPARE_VALUE: {
						writer.WriteStartElement("compare_value");
						writer.WriteAttributeString("type", SourceType.ToString().ToLower());
						writer.WriteString(SourceValue);
						writer.WriteEndElement();
						break;
					}

					case ConditionType.COMPARE_REGISTER: {
						// Only the value and register kinds write SourceValue; the other kinds
						// write an empty element.
						RepertoireSerializer.WriteElement (SourceValue, "compare_register", writer);
						break;
					}

					case ConditionType.COMPARE_PREVIOUS_STATE: {
						writer.WriteElementString("compare_previous_state", null);
						break;
					}

					case ConditionType.COMPARE_PREVIOUS_BEHAVIOUR: {
						writer.WriteElementString("compare_previous_behaviour", null);
						break;
					}

					case ConditionType.COMPARE_CURRENT_BEHAVIOUR: {
						writer.WriteElementString("compare_current_behaviour", null);
						break;
					}

					case ConditionType.COMPARE_STATE_AGE: {
						writer.WriteElementString("compare_state_age", null);
						break;
					}

					case ConditionType.COMPARE_BEHAVIOUR_AGE: {
						writer.WriteElementString("compare_behaviour_age", null);
						break;
					}

					case ConditionType.COMPARE_NETWORK_AGE: {
						writer.WriteElementString("compare_network_age", null);
						break;
					}
				}

				writer.WriteStartElement("compare_to");
				// Underscores become colons, so INTEGER_RANGE is written as "integer:range".
				writer.WriteAttributeString("type", TargetType.ToString().ToLower().Replace('_',':'));

				switch(TargetType) {
					case ValueType.INTEGER_RANGE:
					case ValueType.NUMBER_RANGE:
					case ValueType.INTEGER_SELECTION:
					case ValueType.NUMBER_SELECTION:
					case ValueType.STRING_SELECTION: {
						foreach(string value in TargetValues) {
							RepertoireSerializer.WriteElement (value, "element", writer);
						}
						break;
					}

					// Lowercased so a value such as "True" is written as "true".
					case ValueType.BOOLEAN: {
						writer.WriteString(TargetValues[0].ToLower());
						break;
					}

					// Requires at least one target value; an empty list throws here.
					default: {
						writer.WriteString(TargetValues[0]);
						break;
					}
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Only warns about empty groups, which WriteXml skips on save.
		/// </summary>
		internal override void ValidateData(PluginResult result)
		{
			PluginResult result2 = new PluginResult();

			if(IsGroup && NestedConditions.Count == 0) {
				result.Warning("Empty condition group found. This group will be automatically deleted on save.");
			}

			result.AddResult(result2);
		}
	}
}
