/*
 * Reads which emote group names are reserved in each emote context from a reserved_emotes element,
 * into a dictionary from context name to group names. A missing reserved_emotes element gives an
 * empty dictionary, and a context or group element without a name attribute throws.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class RepertoireEmotes
    {
        Dictionary<string, List<string>> m_emoteContextGroupNames;

        /// <summary>
        /// The constructor is private, so instances come only from Import.
        /// </summary>
        RepertoireEmotes()
        {
            m_emoteContextGroupNames = new Dictionary<string,List<string>>();
        }

        public Dictionary<string, List<string>> ReservedContextGroupNames
        {
            get { return m_emoteContextGroupNames; }
        }

        static public RepertoireEmotes Import( XmlNode node )
        {
            RepertoireEmotes result = new RepertoireEmotes();

            XmlNode reservedEmotesNode = XmlHelper.GetChildNode(node, "reserved_emotes");
            if ( null != reservedEmotesNode )
            {
                List< XmlNode > reservedContextNodes = XmlHelper.GetChildNodes( reservedEmotesNode, "reserved_context" );
                foreach( XmlNode contextNode in reservedContextNodes )
                {
                    XmlAttribute nameAttribute = contextNode.Attributes["name"];
                    if ( null == nameAttribute )
                    {
                        throw new Exception( "Failed to import emote context, expected name attribute" );
                    }
                    string contextName = nameAttribute.Value;

                    // A context that appears twice is merged: its groups are appended to the list
                    // already created for that name.
                    if ( !result.ReservedContextGroupNames.ContainsKey( contextName ) )
                    {
                        result.ReservedContextGroupNames[contextName] = new List<string>();
                    }

                    List< XmlNode > groupNodes = XmlHelper.GetChildNodes( contextNode, "reserved_group" );
                    foreach( XmlNode groupNode in groupNodes )
                    {
                        nameAttribute = groupNode.Attributes["name"];
                        if ( null == nameAttribute )
                        {
                            throw new Exception( "Failed to import emote group, expected name attribute" );
                        }
                        string groupName = nameAttribute.Value;
                        // Group names are appended without a duplicate check, so a group repeated
                        // within a context appears twice in its list.
                        result.ReservedContextGroupNames[contextName].Add( groupName );
                    }
                }
            }
            return result;
        }
    }
}
