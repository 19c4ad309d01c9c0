/*
 * Holds one state's name, conditions, optional duration, output and ease settings, animations and
 * locomotions, and converts them to and from a state XML element. Import builds a State from a
 * node and reads optional children only when they are present. Export writes the same pieces back
 * and skips any that are null or empty. Import hands the Repertoire on to every nested import.
 */
using System.Collections.Generic;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
    public class State
    {
        private string m_name;
        private List<Locomotion> m_locomotions;
        /// <summary>
        /// Must stay non-null, because Export calls IsEmpty on it without a null check; the
        /// constructor guarantees this for a new State.
        /// </summary>
        private ConditionTree m_conditionTree;
        private List<Animation> m_animations;

        /// <summary>
        /// Duration, output and both eases stay null until they are set or imported, and null means
        /// Export leaves that element out.
        /// </summary>
        private Duration m_duration;
        private Output m_output;
        private EaseInOut m_easeIn;
        private EaseInOut m_easeOut;

        public State()
        {
            m_name = null;
            m_locomotions = new List<Locomotion>();
            m_conditionTree = new ConditionTree();
            m_animations = new List<Animation>();

            m_duration = null;
            m_output = null;
            m_easeIn = null;
            m_easeOut = null;
        }

        public string Name { get { return m_name; } set { m_name = value; } }
        public List<Locomotion> Locomotions { get { return m_locomotions; } }
        public ConditionTree ConditionTree { get { return m_conditionTree; } set { m_conditionTree = value; } }
        public List<Animation> Animations { get { return m_animations; } }

        public Duration Duration { get { return m_duration; } set { m_duration = value; } }
        public Output Output { get { return m_output; } set { m_output = value; } }
        public EaseInOut EaseIn { get { return m_easeIn; } set { m_easeIn = value; } }
        public EaseInOut EaseOut { get { return m_easeOut; } set { m_easeOut = value; } }

        /// <summary>
        /// Returns one entry per animation in list order, including null or empty resources,
        /// whereas Transition's version skips those.
        /// </summary>
        public List<string> ListAnimResources()
        {
            List<string> animResources = new List<string>();
            foreach (Animation anim in m_animations)
            {
                animResources.Add(anim.Resource);
            }
            return animResources;
        }

        /// <summary>
        /// Adds the locomotion type attribute only when at least one locomotion exists, so a state
        /// without locomotions carries no type attribute.
        /// </summary>
        public void Export(XmlDocument document, XmlNode parent)
        {
            XmlNode stateNode = XmlHelper.CreateAndAddChildElement(document, parent, "state");

            if (m_locomotions.Count > 0)
                XmlHelper.AddAttribute(document, stateNode, "type", "locomotion");

            XmlHelper.WriteChildElementInnerText(document, stateNode, "name", m_name);

            // An empty condition tree is left out entirely instead of being written as an empty
            // element.
            if (!m_conditionTree.IsEmpty())
                m_conditionTree.ExportConditionTree(document, stateNode);

            if (m_output != null)
                m_output.Export(document, stateNode);

            if (m_easeIn != null)
                m_easeIn.Export(document, stateNode);

            if (m_easeOut != null)
                m_easeOut.Export(document, stateNode);

            if (m_duration != null)
                m_duration.Export(document, stateNode);

            // Each animation is written as its own child of the state element, and all animations
            // come before the locomotions.
            foreach (Animation anim in m_animations)
                anim.Export(document, stateNode);

            foreach (Locomotion locomotion in m_locomotions)
                locomotion.Export(document, stateNode);
        }

        /// <summary>
        /// Ignores the type attribute that Export may add; Locomotions is rebuilt from locomotion
        /// children alone.
        /// </summary>
        public static State Import(XmlNode node, Repertoire repertoire)
        {
            State state = new State();

            // A missing name element gives an empty string, whereas a newly constructed State has
            // a null name.
            state.Name = XmlHelper.ReadChildElementInnerText("name", node, string.Empty);

            // Without a conditions element, the tree made by the constructor stays empty; with
            // one, its condition children are imported and the result becomes that tree's root.
            XmlNode conditionNodes = XmlHelper.GetChildNode(node, "conditions");

            if (conditionNodes != null)
            {
                List<XmlNode> conditions = XmlHelper.GetChildNodes(conditionNodes, "condition");
                state.ConditionTree.Root = ConditionTree.ImportConditionTree(conditions, repertoire);
            }

            XmlNode durationNode = XmlHelper.GetChildNode(node, "duration");

            if (durationNode != null)
            {
                Duration duration = Duration.Import(durationNode, repertoire);
                state.Duration = duration;
            }

            // Output, ease in, ease out and duration each stay null when their element is absent,
            // and Export then skips them, so their absence survives a round trip.
            XmlNode outputNode = XmlHelper.GetChildNode(node, "output");

            if (outputNode != null)
                state.Output = Output.Import(outputNode, repertoire);
                        
            XmlNode easeInNode = XmlHelper.GetChildNode(node, "ease_in");

            if (easeInNode != null)
            {
                EaseInOut easeIn = EaseInOut.Import(easeInNode, repertoire);
                state.EaseIn = easeIn;
            }

            XmlNode easeOutNode = XmlHelper.GetChildNode(node, "ease_out");

            if (easeOutNode != null)
            {
                EaseInOut easeOut = EaseInOut.Import(easeOutNode, repertoire);
                state.EaseOut = easeOut;
            }

            // Import animations
            List<XmlNode> animationNodes = XmlHelper.GetChildNodes(node, "animation");

            foreach (XmlNode animationNode in animationNodes)
            {
                Animation animation = Animation.Import(animationNode, repertoire);
                state.Animations.Add(animation);
            }

            // Import any locomotions
            List<XmlNode> locomotionNodes = XmlHelper.GetChildNodes(node, "locomotion");

            // Locomotion children are appended in document order after the animations.
            foreach (XmlNode locomotionNode in locomotionNodes)
            {
                Locomotion locomotion = Locomotion.Import(locomotionNode, repertoire);
                state.Locomotions.Add(locomotion);
            }

            return state;
        }
    }
}
