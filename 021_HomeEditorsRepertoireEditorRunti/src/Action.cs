/*
 * Maps an action to and from XML. Export has the base Behaviour write its element into a detached
 * fragment. It moves that element's children under a new "action" element in the parent, then
 * appends is_blocking and, when set, layer, priority and duration. Import reads the same node
 * twice: first through Behaviour.Import for the shared fields, which it copies onto a fresh
 * Action, then for the action's own children, using defaults when they are absent.
 */
using System;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    /// <summary>
    /// An action: a behaviour that is played on request, with a layer, a priority, a blocking flag
    /// and an optional duration. Written as an "action" element.
    /// </summary>
    public class Action : Behaviour
    {
        private string m_layer;
        /// <summary>
        /// Null means no priority: Export then writes no priority element, and Import leaves it
        /// null when the element is missing.
        /// </summary>
        private int? m_priority;
        private bool m_isBlocking;
        private Duration m_duration;

        public string Layer { get { return m_layer; } set { m_layer = value; } }
        public int? Priority { get { return m_priority; } set { m_priority = value; } }
        public bool IsBlocking { get { return m_isBlocking; } set { m_isBlocking = value; } }
        public Duration Duration { get { return m_duration; } set { m_duration = value; } }

        /// <summary>
        /// Writes the behaviour body under an "action" element, then the action's own fields.
        /// </summary>
        public new void Export( XmlDocument document, XmlNode parent )
        {
            // The fragment is a scratch parent, so the base element never lands in the real tree;
            // only its children are kept.
            XmlDocumentFragment body = document.CreateDocumentFragment();
            base.Export( document, body );
            // This takes the first node base.Export added to the fragment; that node itself is
            // dropped and only what it contains is carried over.
            XmlNode behaviourNode = body.FirstChild;

            XmlNode actionNode = XmlHelper.CreateAndAddChildElement( document, parent, "action" );
            // AppendChild moves a node out of its old parent, so FirstChild changes on each pass
            // and the loop ends once the behaviour node is empty.
            while ( behaviourNode.HasChildNodes )
                actionNode.AppendChild( behaviourNode.FirstChild );

            // Lower-cased because bool.ToString gives "True"; Boolean.Parse in Import accepts
            // either case.
            XmlHelper.WriteChildElementInnerText( document, actionNode, "is_blocking", m_isBlocking.ToString().ToLower() );
            if ( !string.IsNullOrEmpty( m_layer ) )
                XmlHelper.WriteChildElementInnerText( document, actionNode, "layer", m_layer );
            if ( m_priority.HasValue )
                XmlHelper.WriteChildElementInnerText( document, actionNode, "priority", m_priority.Value.ToString() );
            if ( m_duration != null )
                m_duration.Export( document, actionNode );
        }

        public static new Action Import( XmlNode node, Repertoire repertoire )
        {
            Behaviour behaviour = Behaviour.Import( node, repertoire );
            Action action = new Action();
            action.Name = behaviour.Name;
            action.InitialState = behaviour.InitialState;
            action.ConditionTree = behaviour.ConditionTree;
            action.Output = behaviour.Output;
            action.Attributes.AddRange( behaviour.Attributes );
            action.States.AddRange( behaviour.States );

            // A missing is_blocking reads as "false"; any text other than true or false, in any
            // case, makes Boolean.Parse throw FormatException.
            action.IsBlocking = Boolean.Parse( XmlHelper.ReadChildElementInnerText( "is_blocking", node, "false" ) );
            action.Layer = XmlHelper.ReadChildElementInnerText( "layer", node, null );
            string priority = XmlHelper.ReadChildElementInnerText( "priority", node, null );
            if ( priority != null )
                action.Priority = int.Parse( priority );
            XmlNode durationNode = XmlHelper.GetChildNode( node, "duration" );
            if ( durationNode != null )
                action.Duration = Duration.Import( durationNode, repertoire );
            return action;
        }
    }
}
