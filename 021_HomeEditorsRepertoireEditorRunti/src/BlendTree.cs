/*
 * A named group of animations with one blend type, stored as a "blend_tree" element. Its name and
 * type children come before one "animation" child per clip, in list order. Import rebuilds the
 * list in document order, so the order survives a round trip; a missing name becomes an empty
 * string and a missing type becomes undefined.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    /// <summary>
    /// A named blend of animations that a locomotion can play in place of one resource.
    /// </summary>
    public class BlendTree
    {
        private string m_name;
        private BlendTreeType m_type;
        /// <summary>
        /// Created in the constructor and exposed without a setter, so callers fill the list in
        /// place.
        /// </summary>
        private List<Animation> m_animations;

        public BlendTree()
        {
            m_name = null;
            m_type = BlendTreeType.undefined;
            m_animations = new List<Animation>();
        }

        public string Name { get { return m_name; } set { m_name = value; } }
        public BlendTreeType Type { get { return m_type; } set { m_type = value; } }
        public List<Animation> Animations { get { return m_animations; } }

        public void Export( XmlDocument document, XmlNode parent )
        {
            XmlNode treeNode = XmlHelper.CreateAndAddChildElement( document, parent, "blend_tree" );
            XmlHelper.WriteChildElementInnerText( document, treeNode, "name", m_name );
            XmlHelper.WriteChildElementInnerText( document, treeNode, "type", m_type.ToString() );
            foreach ( Animation animation in m_animations )
                animation.Export( document, treeNode );
        }

        public static BlendTree Import( XmlNode node, Repertoire repertoire )
        {
            BlendTree tree = new BlendTree();
            tree.Name = XmlHelper.ReadChildElementInnerText( "name", node, string.Empty );
            string type = XmlHelper.ReadChildElementInnerText( "type", node, BlendTreeType.undefined.ToString() );
            // Case-insensitive; a name that is not in BlendTreeType throws.
            tree.Type = (BlendTreeType)Enum.Parse( typeof( BlendTreeType ), type, true );
            // Only direct animation children are read; deeper elements are not visited.
            foreach ( XmlNode animationNode in XmlHelper.GetChildNodes( node, "animation" ) )
                tree.Animations.Add( Animation.Import( animationNode, repertoire ) );
            return tree;
        }
    }
}
