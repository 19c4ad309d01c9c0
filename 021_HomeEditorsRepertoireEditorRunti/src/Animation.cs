/*
 * Holds one clip and maps it to an "animation" element. The override flag becomes an attribute
 * written only when true, followed by type and resource as child elements. Import reverses this,
 * falling back to skeletal for a missing type and to null for a missing resource.
 */
using System;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    /// <summary>
    /// One animation clip, named by its resource; written as an "animation" element with type and
    /// resource children.
    /// </summary>
    public class Animation
    {
        private BlendTreeType m_type;
        private string m_resource;
        private bool m_overrideDuration;

        public Animation()
        {
            m_type = BlendTreeType.skeletal;
            m_resource = null;
            m_overrideDuration = false;
        }

        public BlendTreeType Type { get { return m_type; } set { m_type = value; } }
        public string Resource { get { return m_resource; } set { m_resource = value; } }
        public bool OverrideDuration { get { return m_overrideDuration; } set { m_overrideDuration = value; } }

        public void Export( XmlDocument document, XmlNode parent )
        {
            XmlNode animationNode = XmlHelper.CreateAndAddChildElement( document, parent, "animation" );
            // Written only when set, so a false flag and a missing attribute read back the same
            // way.
            if ( m_overrideDuration )
                XmlHelper.AddAttribute( document, animationNode, "override_duration", "true" );
            XmlHelper.WriteChildElementInnerText( document, animationNode, "type", m_type.ToString() );
            XmlHelper.WriteChildElementInnerText( document, animationNode, "resource", m_resource );
        }

        public static Animation Import( XmlNode node, Repertoire repertoire )
        {
            Animation animation = new Animation();
            XmlAttribute overrideAttr = node.Attributes["override_duration"];
            if ( overrideAttr != null )
                animation.OverrideDuration = Boolean.Parse( overrideAttr.Value );
            string type = XmlHelper.ReadChildElementInnerText( "type", node, BlendTreeType.skeletal.ToString() );
            // Enum.Parse ignores case here, so "Skeletal" and "skeletal" both work; a name that is
            // not a BlendTreeType member throws ArgumentException.
            animation.Type = (BlendTreeType)Enum.Parse( typeof( BlendTreeType ), type, true );
            animation.Resource = XmlHelper.ReadChildElementInnerText( "resource", node, null );
            return animation;
        }
    }
}
