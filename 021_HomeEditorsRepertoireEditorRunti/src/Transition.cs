/*
 * Describes a move between two named ends through an animation, and converts it to and from a
 * transition XML element. From and To are stored as attributes and Via as a nested animation
 * child, which Animation's own Export and Import write and read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class Transition
    {
        private string m_from;
        private string m_to;
        private Animation m_via;

        /// <summary>
        /// Via starts as a new Animation instead of null, so Export can call it even when no
        /// animation child was imported.
        /// </summary>
        public Transition()
        {
            m_from = null;
            m_to = null;
            m_via = new Animation();
        }

        public string From { get { return m_from; } set { m_from = value; } }
        public string To { get { return m_to; } set { m_to = value; } }
        public Animation Via { get { return m_via; } set { m_via = value; } }

        /// <summary>
        /// Collects From, To and Via's resource and skips null or empty ones, so a transition with
        /// only From set returns one name.
        /// </summary>
        public List<string> ListAnimResources()
        {
            List<string> animResources = new List<string>();
            if (!string.IsNullOrEmpty(m_from)) animResources.Add(m_from);
            if (!string.IsNullOrEmpty(m_to)) animResources.Add(m_to);
            if (m_via != null && !string.IsNullOrEmpty(m_via.Resource)) animResources.Add(m_via.Resource);

            return animResources;
        }

        public void Export(XmlDocument document, XmlNode parent)
        {
            XmlNode transitionNode = XmlHelper.CreateAndAddChildElement(document, parent, "transition");

            XmlHelper.AddAttribute(document, transitionNode, "from", m_from);
            XmlHelper.AddAttribute(document, transitionNode, "to", m_to);

            m_via.Export(document, transitionNode);
        }

        /// <summary>
        /// A missing from or to attribute leaves that end null, and a missing animation child keeps
        /// the default Animation.
        /// </summary>
        public static Transition Import(XmlNode node, Repertoire repertoire)
        {
            Transition transition = new Transition();

            XmlAttribute fromAttr = node.Attributes["from"];
            if (fromAttr != null)
                transition.From = fromAttr.Value;

            XmlAttribute toAttr = node.Attributes["to"];
            if (toAttr != null)
                transition.To = toAttr.Value;

            XmlNode viaNode = XmlHelper.GetChildNode(node, "animation");

            if (viaNode != null)
                transition.Via = Animation.Import(viaNode, repertoire);

            return transition;
        }
    }
}
