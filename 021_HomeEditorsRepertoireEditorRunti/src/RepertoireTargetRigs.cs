/*
 * Loads target rig entries from a target_rigs element and indexes each one twice, by id and by
 * name, so callers can look a rig up by either. Both maps hold the same RepertoireTargetRig
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class RepertoireTargetRigs
    {
        Dictionary<string, RepertoireTargetRig> m_rigUuidToTargetMap;
        Dictionary<string, RepertoireTargetRig> m_rigAliasToTargetMap;

        public RepertoireTargetRigs()
        {
            m_rigUuidToTargetMap   = new Dictionary<string, RepertoireTargetRig>();
            m_rigAliasToTargetMap  = new Dictionary<string, RepertoireTargetRig>();
        }

        public Dictionary<string, RepertoireTargetRig> UuidToTargetMap
        {
            get { return m_rigUuidToTargetMap; }
        }

        public Dictionary<string, RepertoireTargetRig> AliasToTargetMap
        {
            get { return m_rigAliasToTargetMap; }
        }

        /// <summary>
        /// Adds to the existing maps instead of clearing them, so calling Import again accumulates
        /// entries. A missing target_rigs element changes nothing, and a target without name or id
        /// throws.
        /// </summary>
        public void Import( XmlNode node )
        {
            XmlNode targetRigNode = XmlHelper.GetChildNode(node, "target_rigs");
            if( null != targetRigNode )
            {
                List< XmlNode > targetRigs = XmlHelper.GetChildNodes( targetRigNode, "target" );
                foreach( XmlNode target in targetRigs )
                {
                    XmlAttribute nameAttribute = target.Attributes["name"];
                    if ( null == nameAttribute )
                    {
                        throw new Exception( "Failed to import target rig, expected name attribute" );
                    }

                    XmlAttribute idAttribute = target.Attributes["id"];
                    if ( null == idAttribute )
                    {
                        throw new Exception( "Failed to import target rig, expected id attribute" );
                    }

                    RepertoireTargetRig newRepertoireRigTarget = new RepertoireTargetRig( nameAttribute.Value, idAttribute.Value );

                    // A repeated id or name replaces the earlier entry in that map. The older rig
                    // can then remain reachable through the other map under its other key.
                    m_rigUuidToTargetMap[idAttribute.Value] = newRepertoireRigTarget;
                    m_rigAliasToTargetMap[nameAttribute.Value] = newRepertoireRigTarget;
                }
            }
        }
    }
}
