using System;
using System.Collections.Generic;
using System.Xml;
using Home.Plugin;

namespace Home.Anim.Repertoire
{
    /// <summary>
    /// Base class for the main elements within the repertoire
    /// </summary>
    public abstract class RepertoireNode
    {
        /// <summary>
        /// Ensures that the data within this node matches expected constraints
        /// </summary>
        /// <param name="result">The object being populated with validation results</param>
        internal abstract void ValidateData(PluginResult result);

        /// <summary>
        /// Prefixes the messages in the specified result object with a particular prefix
        /// </summary>
        /// <param name="result">The object to process</param>
        /// <param name="prefix">The prefix to add</param>
        internal static void PrefixMessages(PluginResult result, string prefix)
        {
            // Every message already in the result is rewritten, so call this only on a fresh
            // result that holds just this node's messages. The callers build a new PluginResult
            // for exactly this reason.
            foreach (PluginMessage pm in result.All)
            {
                // Prefixes build up as results pass upward, so the outermost context ends up
                // first. For example, "Action has no States" from action "Wave" becomes "Actions |
                // Wave | Action has no States".
                pm.Message = prefix + " | " + pm.Message;
            }
        }
    }

    /// <summary>
    /// The object which represents an individual behavioural repertoire
    /// </summary>
    public class Repertoire : RepertoireNode
    {
        #region Public fields
        /// <summary>The version of this repertoire</summary>
        public string Version = "1.00.00";
        /// <summary>The actions defined within this repertoire</summary>
        public List<Action> Actions;
        /// <summary>The behaviours defined within this repertoire</summary>
        public List<Behaviour> Behaviours;
        /// <summary>The transitions defined within this repertoire</summary>
        public List<Transition> Transitions;
        #endregion

        /// <summary>
        /// Default constructor
        /// This creates en empty (but still valid) behavioural repertoire
        /// </summary>
        public Repertoire()
        {
            // initialise all members
            Actions = new List<Action>();
            Behaviours = new List<Behaviour>();
            Transitions = new List<Transition>();
        }

        /// <summary>
        /// Gets a list of all animations used within this repertorie, eliminating duplicates
        /// </summary>
        /// <returns>The animation list</returns>
        public List<string> ListAnimResources()
        {
            // use a dictionary since keys can only be used once
            Dictionary<string, object> anims = new Dictionary<string, object>();

            // behaviour animations
            foreach (Behaviour b in Behaviours)
            {
                foreach (State s in b.States)
                {
                    foreach (Animation a in s.Animations)
                    {
                        // avoid nulls
                        if (!string.IsNullOrEmpty(a.Resource))
                        {
                            // this adds the entry if it doesn't already exist
                            anims[a.Resource] = null;
                        }
                    }
                }
            }

            // action animations
            foreach (Action ac in Actions)
            {
                foreach (State s in ac.States)
                {
                    foreach (Animation a in s.Animations)
                    {
                        // avoid nulls
                        if (!string.IsNullOrEmpty(a.Resource))
                        {
                            // this adds the entry if it doesn't already exist
                            anims[a.Resource] = null;
                        }
                    }
                }
            }

            // transition animations
            foreach (Transition t in Transitions)
            {
                // avoid nulls

                if (!string.IsNullOrEmpty(t.From))
                {
                    // this adds the entry if it doesn't already exist
                    anims[t.From] = null;
                }

                // Transition endpoints are included alongside animation resources in the same list
                // of names.
                if (!string.IsNullOrEmpty(t.To))
                {
                    // this adds the entry if it doesn't already exist
                    anims[t.To] = null;
                }

                // Via can be null after a transition is parsed, so it is guarded here.
                if (t.Via != null && !string.IsNullOrEmpty(t.Via.Resource))
                {
                    // this adds the entry if it doesn't already exist
                    anims[t.Via.Resource] = null;
                }
            }

            // if we get here, we need to get the list out of the dictionary
            List<string> uniqueAnims = new List<string>();
            foreach (string s in anims.Keys)
            {
                uniqueAnims.Add(s);
            }

            return uniqueAnims;
        }

        /// <summary>
        /// Parses a repertoire node
        /// </summary>
        /// <param name="repertoireNode">The node to parse</param>
        /// <param name="result">The object being populated with parse results</param>
        /// <returns>The parsed repertoire object</returns>
        internal static Repertoire ParseXml(XmlNode repertoireNode, PluginResult result)
        {
            // The empty lists made by the constructor are replaced by the parsed ones below.
            Repertoire r = new Repertoire();

            PluginResult actionsResult = new PluginResult();
            PluginResult behavioursResult = new PluginResult();
            PluginResult transitionsResult = new PluginResult();

            // Each list gets its own result so that the "Actions", "Behaviours" and "Transitions"
            // prefixes are applied only to that list's messages.
            r.Actions = RepertoireSerializer.ParseContainedElementList<Action>("action", "actions", repertoireNode, null, actionsResult);
            r.Behaviours = RepertoireSerializer.ParseContainedElementList<Behaviour>("behaviour", "behaviours", repertoireNode, null, behavioursResult);
            r.Transitions = RepertoireSerializer.ParseContainedElementList<Transition>("transition", "transitions", repertoireNode, null, transitionsResult);

            // prepend messages so we know where they came from
            PrefixMessages(actionsResult, "Actions");
            PrefixMessages(behavioursResult, "Behaviours");
            PrefixMessages(transitionsResult, "Transitions");

            result.AddResult(actionsResult);
            result.AddResult(behavioursResult);
            result.AddResult(transitionsResult);

            return r;
        }

        /// <summary>
        /// Writes the repertoire out as XML
        /// </summary>
        /// <param name="writer">The XmlWriter to write to</param>
        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("repertoire");
            // The version is written as an attribute. Child lists follow in the order behaviours,
            // actions, transitions.
            writer.WriteAttributeString("version", this.Version);

            RepertoireSerializer.WriteContainedElementList<Behaviour>(this.Behaviours, "behaviours", writer);
            RepertoireSerializer.WriteContainedElementList<Action>(this.Actions, "actions", writer);
            RepertoireSerializer.WriteContainedElementList<Transition>(this.Transitions, "transitions", writer);

            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Checks that the data within this node matches expected constraints
        /// </summary>
        /// <param name="result">The object being populated with validation results</param>
        public void Validate(PluginResult result)
        {
            // This is the public entry point to the internal validation. It may clear unresolved
            // initial states as it runs.
            ValidateData(result);
        }

        /// <summary>
        /// Checks that the data within this node matches expected constraints
        /// </summary>
        /// <param name="result">The object being populated with validation results</param>
        internal override void ValidateData(PluginResult result)
        {
            // these hold results from validation of each node type
            PluginResult actionsResult = new PluginResult();
            PluginResult behavioursResult = new PluginResult();
            PluginResult transitionsResult = new PluginResult();

            // tracking action names to report duplication
            List<string> foundActions = new List<string>();
            // validate the actions
            try
            {
                // Each action validates itself before its name is checked against the names seen
                // earlier.
                foreach (Action a in this.Actions)
                {
                    // perform the action validations
                    a.ValidateData(actionsResult);

                    // check name - compare against other actions
                    if (!string.IsNullOrEmpty(a.Name))
                    {
                        // Only the second and later uses of a name are reported. The first action
                        // with that name is kept as the reference.
                        if (foundActions.Contains(a.Name))
                        {
                            actionsResult.Error("Action name already exists: " + a.Name);
                        }
                        else
                        {
                            foundActions.Add(a.Name);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Console.Write(e.Message);
            }

            // tracking behaviour names to report duplication
            List<string> foundBehaviours = new List<string>();
            // validate the behaviours
            foreach (Behaviour b in this.Behaviours)
            {
                // perform the behaviour validations
                b.ValidateData(behavioursResult);

                // check name - compare against other behaviours
                if (!string.IsNullOrEmpty(b.Name))
                {
                    // As with actions, each repeated behaviour name is reported, and empty names
                    // are never compared.
                    if (foundBehaviours.Contains(b.Name))
                    {
                        behavioursResult.Error("Behaviour name already exists: " + b.Name);
                    }
                    else
                    {
                        foundBehaviours.Add(b.Name);
                    }
                }
            }

            // validate the transitions
            foreach (Transition t in this.Transitions)
            {
                // Transitions are not checked for duplicates; each one is only validated on its
                // own.
                t.ValidateData(transitionsResult);
            }

            // prepend messages so we know where they came from
            PrefixMessages(actionsResult, "Actions");
            PrefixMessages(behavioursResult, "Behaviours");
            PrefixMessages(transitionsResult, "Transitions");

            result.AddResult(actionsResult);
            result.AddResult(behavioursResult);
            result.AddResult(transitionsResult);
        }
    }

    /// <summary>
    /// The action node within the repertoire
    /// </summary>
    public class Action : RepertoireNode
    {
        #region Public fields
        /// <summary>The name has to be unique within the repertoire.</summary>
        public string Name;
        /// <summary>The layer defines whether the action overrides the entire body (empty) or applies to a particular body part (eg Head, Face)</summary>
        public string Layer;
        /// <summary>The priority defines the precedence of the action compared with other actions acting on the same body part.</summary>
        public int? Priority;
        /// <summary>The blocking flag defines whether the action halts repertoire selection until it is complete.</summary>
        public bool IsBlocking;
        /// <summary>The duration defines how long the action can last before it is considered complete</summary>
        public Duration ActionDuration;
        /// <summary>The output defines the items that will be activated when the action processes states</summary>
        public Output OutputItems;
        /// <summary>The name of the initial state of this action</summary>
        public string InitialState;
        /// <summary>The states within the action</summary>
        public List<State> States; // order is important
        /// <summary>The conditions under which the action can be performed</summary>
        public List<Condition> Conditions;
        /// <summary>The attributes applied to the action</summary>
        public List<Attribute> Attributes;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor creates a new, empty Action object
        /// </summary>
        public Action()
        {
            // initialise all members
            this.States = new List<State>();
            this.Conditions = new List<Condition>();
            this.Attributes = new List<Attribute>();
            this.OutputItems = new Output();
            // Null means no duration. The copy constructor copies a duration only when the
            // original has one.
            this.ActionDuration = null;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="a">The original object</param>
        public Action(Action a) : this()
        {
            // A null source yields an empty action with only the constructor defaults.
            if (a != null)
            {
                this.Name = a.Name;
                this.Layer = a.Layer;
                this.Priority = a.Priority;
                this.IsBlocking = a.IsBlocking;
                this.InitialState = a.InitialState;

                // we only have a duration if there is one defined in the original
                if (a.ActionDuration != null)
                {
                    // The duration is deep-copied so the two actions never share one Duration
                    // object.
                    this.ActionDuration = new Duration(a.ActionDuration);
                }

                this.OutputItems = new Output(a.OutputItems);

                // copy the elements in lists
                foreach (State s in a.States)
                {
                    this.States.Add(new State(s));
                }

                foreach (Condition c in a.Conditions)
                {
                    this.Conditions.Add(new Condition(c));
                }

                foreach (Attribute at in a.Attributes)
                {
                    this.Attributes.Add(new Attribute(at));
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Parses an action node
        /// </summary>
        /// <param name="actionNode">The node to parse</param>
        /// <param name="result">The object being populated with parse results</param>
        /// <returns>The parsed action object</returns>
        internal static Action ParseXml(XmlNode actionNode, PluginResult result)
        {
            PluginResult parseResult = new PluginResult();
            Action a = new Action();
            
            a.Name = RepertoireSerializer.ParseElement<string>("name", actionNode, null, parseResult);
            a.IsBlocking = RepertoireSerializer.ParseElement<bool>("is_blocking", actionNode, false, parseResult);
            a.InitialState = RepertoireSerializer.ParseElement<string>("initial_state", actionNode, null, parseResult);

            a.Attributes = RepertoireSerializer.ParseElementList<Attribute>("attribute", actionNode, null, parseResult);
            a.Layer = RepertoireSerializer.ParseElement<string>("layer", actionNode, null, parseResult);
            a.Priority = RepertoireSerializer.ParseElement<int?>("priority", actionNode, null, parseResult);
            // A missing duration element leaves ActionDuration null, which means the action has no
            // duration.
            a.ActionDuration = RepertoireSerializer.ParseElement<Duration>("duration", actionNode, null, parseResult);
            a.Conditions = RepertoireSerializer.ParseContainedElementList<Condition>("condition", "conditions", actionNode, null, parseResult);
            // A new Output is the default, so OutputItems is never null after parsing.
            a.OutputItems = RepertoireSerializer.ParseElement<Output>("output", actionNode, new Output(), parseResult);

            // States are read after the other elements. An action with none is still returned,
            // with an error recorded.
            a.States = RepertoireSerializer.ParseElementList<State>("state", actionNode, null, parseResult);

            // check the list is valid
            if (a.States.Count == 0)
            {
                parseResult.Error("Action contains no States");
            }

            // prepend messages so we know where they came from
            string prefix = "Unnamed Action";
            if (!string.IsNullOrEmpty(a.Name))
            {
                prefix = a.Name;
            }

            PrefixMessages(parseResult, prefix);
            result.AddResult(parseResult);

            return a;
        }

        /// <summary>
        /// Writes the action to XML
        /// </summary>
        /// <param name="writer">The XmlWriter to write to</param>
        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("action");
            RepertoireSerializer.WriteElement<string>(this.Name, "name", writer);
            RepertoireSerializer.WriteElement<bool>(this.IsBlocking, "is_blocking", writer);
            RepertoireSerializer.WriteElement<string>(this.InitialState, "initial_state", writer);
            RepertoireSerializer.WriteElementList<Attribute>(this.Attributes, writer);
            // Layer and priority are optional, so they are written only when they are set. This
            // keeps an empty layer (the whole body) out of the file.
            if (!string.IsNullOrEmpty(this.Layer))
            {
                RepertoireSerializer.WriteElement<string>(this.Layer, "layer", writer);
            }
            if (this.Priority != null)
            {
                RepertoireSerializer.WriteElement<int?>(this.Priority, "priority", writer);
            }
            // No element name is passed because Duration and Output write their own element. A
            // null duration or an empty output adds nothing.
            RepertoireSerializer.WriteElement<Duration>(this.ActionDuration, null, writer);
            RepertoireSerializer.WriteContainedElementList<Condition>(this.Conditions, "conditions", writer);
            RepertoireSerializer.WriteElement<Output>(this.OutputItems, null, writer);

            // States are written last and in list order, because their order matters.
            RepertoireSerializer.WriteElementList<State>(this.States, null, writer);

            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Checks that the data within this node matches expected constraints
        /// </summary>
        /// <param name="result">The object being populated with validation results</param>
        internal override void ValidateData(PluginResult result)
        {
            PluginResult validateResult = new PluginResult();
            // inherited - must be redefined
            if (string.IsNullOrEmpty(this.Name))
            {
                // The name is only checked for presence here. Uniqueness is checked by the owning
                // Repertoire.
                validateResult.Error("Action has no name");
            }

            // states
            // tracking state names to report duplication
            List<string> foundStates = new List<string>();
            if (this.States.Count == 0)
            {
                validateResult.Error("Action has no States");
            }
            else
            {
                foreach (State s in this.States)
                {
                    s.ValidateData(validateResult);

                    // check name - compare against other state names
                    if (!string.IsNullOrEmpty(s.Name))
                    {
                        // The comparison is ordinal and case-sensitive, so "Idle" and "idle" both
                        // pass. Empty and null names are skipped here and do not count as
                        // duplicates of each other.
                        if (foundStates.Contains(s.Name))
                        {
                            validateResult.Error("State name already exists: " + s.Name);
                        }
                        else
                        {
                            foundStates.Add(s.Name);
                        }
                    }
                }
            }

            // initial state must exist in this behaviour
            if (!string.IsNullOrEmpty(this.InitialState))
            {
                bool foundInitial = false;
                foreach (State s in this.States)
                {
                    // The loop keeps going after a match. The outcome is the same; the comparison
                    // is exact and case-sensitive.
                    if (s.Name == this.InitialState)
                    {
                        foundInitial = true;
                    }
                }

                if (!foundInitial)
                {
                    validateResult.Error("The specified Initial State \"" + this.InitialState + "\" does not exist in this Action and will be disabled");
                    // Validation changes the data: an initial state that is not found is cleared.
                    // A second validation therefore no longer reports it.
                    this.InitialState = null;
                }
            }

            // conditions
            foreach (Condition c in this.Conditions)
            {
                c.ValidateData(validateResult);
            }

            // attributes
            foreach (Attribute a in this.Attributes)
            {
                a.ValidateData(validateResult);
            }

            // output
            if (this.OutputItems != null)
            {
                this.OutputItems.ValidateData(validateResult);
            }

            if (this.ActionDuration != null)
            {
                this.ActionDuration.ValidateData(validateResult);
            }

            // prepend messages so we know where they came from
            string prefix = "Unnamed Action";
            if (!string.IsNullOrEmpty(this.Name))
            {
                prefix = this.Name;
            }

            PrefixMessages(validateResult, prefix);
            result.AddResult(validateResult);
        }
    }

    /// <summary>
    /// The behaviour within the repertoire
    /// </summary>
    public class Behaviour : RepertoireNode
    {
        #region Public fields
        /// <summary>The name has to be unique within the repertoire.</summary>
        public string Name;
        /// <summary>The output defines the items that will be activated when the action processes states</summary>
        public Output OutputItems;
        /// <summary>The name of the initial state of this action</summary>
        public string InitialState;
        /// <summary>The states within the action</summary>
        public List<State> States; // order is important
        /// <summary>The conditions under which the action can be performed</summary>
        public List<Condition> Conditions;
        /// <summary>The attributes applied to the action</summary>
        public List<Attribute> Attributes;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor creates a new, empty Action object
        /// </summary>
        public Behaviour()
        {
            this.States = new List<State>();
            this.Conditions = new List<Condition>();
            this.Attributes = new List<Attribute>();
            this.OutputItems = new Output();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="b">The original object</param>
        public Behaviour(Behaviour b) : this()
        {
            // A null source yields an empty behaviour.
            if (b != null)
            {
                this.Name = b.Name;
                this.InitialState = b.InitialState;
                this.OutputItems = new Output(b.OutputItems);

                // copy the elements in lists
                foreach (State s in b.States)
                {
                    this.States.Add(new State(s));
                }

                foreach (Condition c in b.Conditions)
                {
                    this.Conditions.Add(new Condition(c));
                }

                foreach (Attribute a in b.Attributes)
                {
                    this.Attributes.Add(new Attribute(a));
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Parses a behaviour within the repertoire
        /// </summary>
        /// <param name="behaviourNode">The behaviour node to parse</param>
        /// <param name="result">The object being populated with parse results</param>
        /// <returns>The parsed behaviour object</returns>
        internal static Behaviour ParseXml(XmlNode behaviourNode, PluginResult result)
        {
            PluginResult behaviourResult = new PluginResult();
            Behaviour b = new Behaviour();

            b.Name = RepertoireSerializer.ParseElement<string>("name", behaviourNode, null, behaviourResult);
            b.InitialState = RepertoireSerializer.ParseElement<string>("initial_state", behaviourNode, null, behaviourResult);

            b.Attributes = RepertoireSerializer.ParseElementList<Attribute>("attribute", behaviourNode, null, behaviourResult);
            b.Conditions = RepertoireSerializer.ParseContainedElementList<Condition>("condition", "conditions", behaviourNode, null, behaviourResult);
            b.OutputItems = RepertoireSerializer.ParseElement<Output>("output", behaviourNode, new Output(), behaviourResult);

            b.States = RepertoireSerializer.ParseElementList<State>("state", behaviourNode, null, behaviourResult);

            // check the list is valid
            if (b.States.Count == 0)
            {
                behaviourResult.Error("Behaviour contains no States");
            }

            // prepend messages so we know where they came from
            string prefix = "Unnamed Behaviour";
            if (!string.IsNullOrEmpty(b.Name))
            {
                prefix = b.Name;
            }

            PrefixMessages(behaviourResult, prefix);
            result.AddResult(behaviourResult);

            return b;
        }

        /// <summary>
        /// Writes the behaviour to XML
        /// </summary>
        /// <param name="writer">The XmlWriter to write to</param>
        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("behaviour");
            RepertoireSerializer.WriteElement<string>(this.Name, "name", writer);
            RepertoireSerializer.WriteElement<string>(this.InitialState, "initial_state", writer);
            RepertoireSerializer.WriteElementList<Attribute>(this.Attributes, writer);
            RepertoireSerializer.WriteContainedElementList<Condition>(this.Conditions, "conditions", writer);
            RepertoireSerializer.WriteElement<Output>(this.OutputItems, null, writer);

            RepertoireSerializer.WriteElementList<State>(this.States, writer);

            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Checks that the data within this node matches expected constraints
        /// </summary>
        /// <param name="result">The object being populated with validation results</param>
        internal override void ValidateData(PluginResult result)
        {
            PluginResult validateResult = new PluginResult();

            // inherited - must be redefined
            if (string.IsNullOrEmpty(this.Name))
            {
                validateResult.Error("Behaviour has no name");
            }

            // states
            // tracking state names to report duplication
            List<string> foundStates = new List<string>();
            if (this.States.Count == 0)
            {
                validateResult.Error("Behaviour has no States");
            }
            else
            {
                foreach (State s in this.States)
                {
                    s.ValidateData(validateResult);

                    // check name - compare against other state names
                    if (!string.IsNullOrEmpty(s.Name))
                    {
                        if (foundStates.Contains(s.Name))
                        {
                            validateResult.Error("State name already exists: " + s.Name);
                        }
                        else
                        {
                            foundStates.Add(s.Name);
                        }
                    }
                }
            }

            // initial state must exist in this behaviour
            if (!string.IsNullOrEmpty(this.InitialState))
            {
                bool foundInitial = false;
                foreach (State s in this.States)
                {
                    if (s.Name == this.InitialState)
                    {
                        foundInitial = true;
                    }
                }

                if (!foundInitial)
                {
                    validateResult.Error("The specified Initial State \"" + this.InitialState + "\" does not exist in this Behaviour and will be disabled");
                    // As in Action, a missing initial state is reported once and then cleared, so
                    // validation is not free of side effects.
                    this.InitialState = null;
                }
            }

            // conditions
            foreach (Condition c in this.Conditions)
            {
                c.ValidateData(validateResult);
            }

            // attributes
            foreach (Attribute a in this.Attributes)
            {
                a.ValidateData(validateResult);
            }

            // output
            if (this.OutputItems != null)
            {
                this.OutputItems.ValidateData(validateResult);
            }

            // prepend messages so we know where they came from
            string prefix = "Unnamed Behaviour";
            if (!string.IsNullOrEmpty(this.Name))
            {
                prefix = this.Name;
            }

            PrefixMessages(validateResult, prefix);
            result.AddResult(validateResult);
        }
    }

    /// <summary>
    /// Attribute on an action or behaviour element
    /// </summary>
    public class Attribute : RepertoireNode
    {
        #region Enums

        /// <summary>
        /// The different types of attribute.
        /// </summary>
        public enum AttributeType
        {
            BOOLEAN, INTEGER, NUMBER, STRING
        }

        #endregion

        #region Public fields
        /// <summary>The name of the attribute.  May be empty.</summary>
        public string Name;
        /// <summary>The type of the attribute.  May be empty.</summary>
        public AttributeType Type;
        /// <summary>The value of the attribute.</summary>
        public string Value;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor creates a new, empty Attribute object
        /// </summary>
        public Attribute()
        {
            Name = null;
            // this defines a boolean true
            Type = AttributeType.BOOLEAN;
            // A bare attribute means a boolean true. ParseXml depends on this default when the
            // value element is missing.
            Value = "TRUE";
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="a">The original object</param>
        public Attribute(Attribute a) : this()
        {
            if (a != null)
            {
                this.Name = a.Name;
                this.Type = a.Type;
                this.Value = a.Value;
            }
        }

        #endregion

        /// <summary>
        /// Parses an attribute
        /// </summary>
        /// <param name="attributeNode">The node to parse</param>
        /// <param name="result">The object being populated with parse results</param>
        /// <returns>The parsed attribute object</returns>
        internal static Attribute ParseXml(XmlNode attributeNode, PluginResult result)
        {
            PluginResult parseResult = new PluginResult();
            Attribute a = new Attribute();
            
            // name needed by all cases
            a.Name = RepertoireSerializer.ParseElement<string>("name", attributeNode, null, parseResult);

            // if there's no name, the attribute won't be captured anyway
            if (a.Name == null)
            {
                parseResult.Error("An unnamed attribute was found and will be ignored.");

                PrefixMessages(parseResult, "Attributes");
                result.AddResult(parseResult);
                return null;
            }

            // see if there's a value node
            XmlNode valueNode = attributeNode.SelectSingleNode("value");

            // if there is a value node, we have a proper attribute (including sanitising the value).
            // if there isn't a value node, the attribute will default to a boolean true
            if (valueNode != null)
            {
                // When a value node exists, its type attribute sets the type (BOOLEAN if absent),
                // and the element text becomes the value, with "TRUE" used if there is none.
                a.Type = RepertoireSerializer.ParseAttribute<AttributeType>("type", valueNode, AttributeType.BOOLEAN, parseResult);
                a.Value = RepertoireSerializer.ParseElement<string>("value", attributeNode, "TRUE", parseResult);
            }
            else
            {
                // With no value node, the constructor defaults stay in place, so the attribute
                // becomes a boolean "TRUE".
                parseResult.Error("An attribute without value or type was found and will be converted to a true boolean.");
                PrefixMessages(parseResult, a.Name);
            }
            
            PrefixMessages(parseResult, "Attributes");
            result.AddResult(parseResult);

            return a;
        }

        /// <summary>
        /// Writes the attribute to XML
        /// </summary>
        /// <param name="writer">The XmlWriter to write to</param>
        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("attribute");

            RepertoireSerializer.WriteElement<string>(this.Name, "name", writer);

            writer.WriteStartElement("value");
            // The type goes out in lower case, for example BOOLEAN is written as "boolean".
            writer.WriteAttributeString("type", this.Type.ToString().ToLower());
            // always write as string since value is text
            writer.WriteString(this.Value);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Checks that the data within this node matches expected constraints
        /// </summary>
        /// <param name="result">The object being populated with validation results</param>
        internal override void ValidateData(PluginResult result)
        {
            // attributes don't need to specify a name, but name is the only thing that allows them to be conditions
            PluginResult validateResult = new PluginResult();

            // redundant since serializer ignores unnamed attributes now
            // an attribute with no name must always have a value (used in action dispatch)
            if (string.IsNullOrEmpty(this.Name))
            {
                validateResult.Error("Unnamed attribute found.");
            }

            // all attributes have to have values
            if (string.IsNullOrEmpty(this.Value))
            {
                validateResult.Error("Attribute has no value.");
            }

            // Unnamed attributes get no prefix of their own, so their messages carry only the
            // prefixes added by their parents.
            if (!string.IsNullOrEmpty(this.Name))
            {
                PrefixMessages(validateResult, this.Name);
            }

            result.AddResult(validateResult);
        }
    }

    /// <summary>
    /// Transition within the repertoire
    /// </summary>
    public class Transition : RepertoireNode
    {
        #region Public fields
        /// <summary>Specifier for which animation this is a transition from</summary>
        public string From;
        /// <summary>Specifier for which animation this is a transition to</summary>
        public string To;
        /// <summary>The animation to be played as the transition</summary>
        public Animation Via;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor creates a new, empty Transition object
        /// </summary>
        public Transition()
        {
            this.From = null;
            this.To = null;
            this.Via = new Animation();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="t">The original object</param>
        public Transition(Transition t) : this()
        {
            this.From = t.From;
            this.To = t.To;
            this.Via = t.Via;// already an object
        }
        
        #endregion

        /// <summary>
        /// Parses a transition node
        /// </summary>
        /// <param name="transitionNode">The node to parse</param>
        /// <param name="result">The object being populated with parse results</param>
        /// <returns>The parsed transition object</returns>
        internal static Transition ParseXml(XmlNode transitionNode, PluginResult result)
        {
            PluginResult parseResult = new PluginResult();
            Transition t = new Transition();
            t.From = RepertoireSerializer.ParseAttribute<string>("from", transitionNode, null, parseResult);
            t.To = RepertoireSerializer.ParseAttribute<string>("to", transitionNode, null, parseResult);
            // A null default is passed, so a transition without an animation element ends up with
            // Via null instead of the constructor's empty Animation.
            t.Via = RepertoireSerializer.ParseElement<Animation>("animation", transitionNode, null, parseResult);
            
            // prepend messages so we know where they came from
            string from = "Undefined";
            string to = "Undefined";
            if (!string.IsNullOrEmpty(t.From))
            {
                from = t.From;
            }
            if (!string.IsNullOrEmpty(t.To))
            {
                to = t.To;
            }
            PrefixMessages(parseResult, "Transition from " + from + " to " + to);

            result.AddResult(parseResult);
            
            return t;
        }

        /// <summary>
        /// Writes the transition to XML
        /// </summary>
        /// <param name="writer">The XmlWriter to write to</param>
        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("transition");
            writer.WriteAttributeString("from", this.From);
            writer.WriteAttributeString("to", this.To);
            RepertoireSerializer.WriteElement<Animation>(this.Via, null, writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Checks that the data within this node matches expected constraints
        /// </summary>
        /// <param name="result">The object being populated with validation results</param>
        internal override void ValidateData(PluginResult result)
        {
            PluginResult validateResult = new PluginResult();

            // prepend messages so we know where they came from
            string from = "Undefined";
            string to = "Undefined";
            if (string.IsNullOrEmpty(this.To))
            {
                validateResult.Error("Transition missing a target animation");
            }
            else
            {
                to = this.To;
            }
            if (string.IsNullOrEmpty(this.From))
            {
                validateResult.Error("Transition missing a source animation");
            }
            else
            {
                from = this.From;
            }
            // Via may be null after parsing, so it is checked before its resource. Via's own
            // validation only runs when a resource is present.
            if (this.Via == null || string.IsNullOrEmpty(this.Via.Resource))
            {
                validateResult.Error("Transition missing an intermediate animation");
            }
            else
            {
                // transitions currently only contain the animation for the "via" section.
                // within this function we will validate this, but eventually there will likely
                // be other validatable items within this node.
                Via.ValidateData(validateResult);
            }

            // Missing ends show as "Undefined", for example "Transition from Undefined to Idle".
            PrefixMessages(validateResult, "Transition from " + from + " to " + to);

            result.AddResult(validateResult);
        }
    }

    /// <summary>
    /// Output list within an event
    /// </summary>
    public class Output : RepertoireNode
    {
        #region Public fields
        /// <summary>The items to output when entering the action's scope</summary>
        public List<OutputItem> OnEntry;
        /// <summary>The items to output when leaving the action's scope</summary>
        public List<OutputItem> OnExit;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor creates a new, empty Output object
        /// </summary>
        public Output()
        {
            this.OnEntry = new List<OutputItem>();
            this.OnExit = new List<OutputItem>();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="o">The original object</param>
        public Output(Output o) : this()
        {
            if (o != null)
            {
                foreach (OutputItem oi in o.OnEntry)
                {
                    this.OnEntry.Add(new OutputItem(oi));
                }

                foreach (OutputItem oi in o.OnExit)
                {
                    this.OnExit.Add(new OutputItem(oi));
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Parses an output node
        /// </summary>
        /// <param name="outputNode">The node to parse</param>
        /// <param name="result">The object being populated with parse results</param>
        /// <returns>The parsed output object</returns>
        internal static Output ParseXml(XmlNode outputNode, PluginResult result)
        {
            Output o = new Output();

            // Entry and exit use separate results so each group gets only its own prefix.
            PluginResult onEntryResult = new PluginResult();
            PluginResult onExitResult = new PluginResult();

            // parse the enter and exit elements in the output node
            o.OnEntry = RepertoireSerializer.ParseContainedElementList<OutputItem>(
                "set_register|clear_register|trigger_event|spawn_action|set_next_behaviour", "on_entry", outputNode, null, onEntryResult);
            o.OnExit = RepertoireSerializer.ParseContainedElementList<OutputItem>(
                "set_register|clear_register|trigger_event|spawn_action|set_next_behaviour", "on_exit", outputNode, null, onExitResult);

            // prepend messages so we know where they came from
            PrefixMessages(onEntryResult, "OnEntry");
            PrefixMessages(onExitResult, "OnExit");

            result.AddResult(onEntryResult);
            result.AddResult(onExitResult);

            return o;
        }

        /// <summary>
        /// Writes the output to XML
        /// </summary>
        /// <param name="writer">The XmlWriter to write to</param>
        internal void WriteXml(XmlWriter writer)
        {
            // if we have no items, don't write an empty output node
            if ((this.OnEntry == null || this.OnEntry.Count == 0)
                && (this.OnExit == null || this.OnExit.Count == 0))
            {
                return;
            }

            writer.WriteStartElement("output");

            RepertoireSerializer.WriteContainedElementList<OutputItem>(this.OnEntry, "on_entry", writer);
            RepertoireSerializer.WriteContainedElementList<OutputItem>(this.OnExit, "on_exit", writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Checks that the data within this node matches expected constraints
        /// </summary>
        /// <param name="result">The object being populated with validation results</param>
        internal override void ValidateData(PluginResult result)
        {
            // these hold results from validation of each node type
            PluginResult onEntryResult = new PluginResult();
            PluginResult onExitResult = new PluginResult();

            // Each item validates into the result for its own list, so its messages get the
            // OnEntry or OnExit prefix.
            foreach (OutputItem o in this.OnEntry)
            {
                o.ValidateData(onEntryResult);
            }
            foreach (OutputItem o in this.OnExit)
            {
                o.ValidateData(onExitResult);
            }

            PrefixMessages(onEntryResult, "OnEntry");
            PrefixMessages(onExitResult, "OnExit");

            result.AddResult(onEntryResult);
            result.AddResult(onExitResult);
        }
    }

    /// <summary>
    /// The item within the output lists
    /// </summary>
    public class OutputItem : RepertoireNode
    {
        #region Enums

        /// <summary>
        /// Defines the possible types of output item
        /// </summary>
        public enum OutputItemType
        {
            /// <summary>
            /// Parsing matches these names against element names without regard to case, and
            /// writing emits them in lower case, for example "trigger_event".
            /// </summary>
            SET_REGISTER, CLEAR_REGISTER, TRIGGER_EVENT, SPAWN_ACTION, SET_NEXT_BEHAVIOUR
        }
        
        /// <summary>
        /// Defines the possible types of data within output items
        /// </summary>
        public enum DataType
        {
            STRING, INTEGER, NUMBER, BOOLEAN, STRING_SELECTION, INTEGER_SELECTION, NUMBER_SELECTION, INTEGER_RANGE, NUMBER_RANGE
        }
        #endregion

        #region Public fields
        /// <summary>The type of the output item</summary>
        public OutputItemType ItemType;
        /// <summary>The name of the item</summary>
        public string Name;
        /// <summary>The type of the value</summary>
        public DataType ValueType;
        /// <summary>The value(s)</summary>
        public List<string> Values;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor creates a new, empty OutputItem object
        /// </summary>
        public OutputItem()
        {
            this.ItemType = OutputItemType.SET_REGISTER;
            this.Name = "";
            this.ValueType = DataType.INTEGER;
            // Default to a single integer zero so that Values[0] always exists for a freshly built
            // item.
            this.Values = new List<string>(new string[]{"0"});
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="oi">The original object</param>
        public OutputItem(OutputItem oi) : this()
        {
            if (oi != null)
            {
                this.ItemType = oi.ItemType;
                this.Name = oi.Name;
                this.ValueType = oi.ValueType;
                // A new list is built so the copy and the original never share one Values
                // instance.
                this.Values = new List<string>();
                foreach (string s in oi.Values)
                {
                    this.Values.Add(s);
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Gets the string containing visual output of this node's data
        /// </summary>
        /// <returns>The output String</returns>
        public override string ToString()
        {
            // get a formatted value or selection
            string valueString = "unspecified value";
            string name = "unnamed";

            if (!string.IsNullOrEmpty(this.Name))
            {
                name = this.Name;
            }

            // determine the format of the value to display
            switch (this.ValueType)
            {
                case DataType.INTEGER_RANGE:
                case DataType.NUMBER_RANGE:
                    if (this.Values.Count != 2)
                    {
                        valueString = "(unspecified range)";
                    }
                    else
                    {
                        // A range is shown as its bounds joined by a colon, for example Values
                        // {"1","5"} gives "(1:5)".
                        valueString = "(" + this.Values[0] + ":" + this.Values[1] + ")";
                    }
                    break;
                case DataType.STRING_SELECTION:
                case DataType.INTEGER_SELECTION:
                case DataType.NUMBER_SELECTION:
                    if (this.Values.Count == 0)
                    {
                        valueString = "(unspecified selection)";
                    }
                    else
                    {
                        valueString = "(";
                        foreach (string s in this.Values)
                        {
                            valueString += s + ",";
                        }
                        // This drops the separator left after the last value, for example
                        // {"a","b"} builds "(a,b," and becomes "(a,b)". TrimEnd removes every
                        // trailing comma, so a value that itself ends in commas loses them too.
                        valueString = valueString.TrimEnd(new char[] { ',' });
                        valueString += ")";
                    }
                    break;
                default:
                    if (this.Values.Count == 0)
                    {
                        valueString = "(unspecified value)";
                    }
                    else
                    {
                        valueString = this.Values[0];
                    }
                    break;
            }

            // determine the format of the output to display
            string output = "";
            switch (this.ItemType)
            {
                case OutputItemType.TRIGGER_EVENT:
                    output = "Trigger Event " + name;
                    // Values.Count is tested here even though valueString already has a
                    // placeholder for an empty list. With no values, nothing is appended at all.
                    if (this.Values.Count > 0)
                    {
                        output += " " + valueString;
                    }
                    break;
                case OutputItemType.CLEAR_REGISTER:
                    output = "Clear Register " + name;
                    break;
                case OutputItemType.SET_REGISTER:
                    output = "Set Register " + name;
                    if (this.Values.Count > 0)
                    {
                        output += " TO " + valueString;
                    }
                    break;
                case OutputItemType.SPAWN_ACTION:
                    // Spawn action and next-behaviour lines show only the value, because these
                    // items are written without a name.
                    output = "Spawn Action in " + valueString;
                    break;
                case OutputItemType.SET_NEXT_BEHAVIOUR:
                    output = "Set Next Behaviour to ";
                    output += valueString;
                    break;
            }
            
            return output;
        }

        /// <summary>
        /// Parses an output item
        /// </summary>
        /// <param name="itemNode">The node to parse</param>
        /// <param name="result">The object being populated with parse results</param>
        /// <returns>The parsed output item object</returns>
        internal static OutputItem ParseXml(XmlNode itemNode, PluginResult result)
        {
            PluginResult parseResult = new PluginResult();
            
            OutputItem o = new OutputItem();
            
            try
            {
                // The element name picks the item type without regard to case, so "set_register"
                // parses as SET_REGISTER. If the name matches no value, the error is recorded and
                // the constructor's SET_REGISTER stays in place.
                o.ItemType = (OutputItemType)Enum.Parse(o.ItemType.GetType(), itemNode.Name, true);
            }
            catch
            {
                parseResult.Error("error parsing node.");
            }

            // A spawn_action element carries no name, so Name keeps the constructor's empty
            // string. Its messages are then prefixed "Unnamed Item".
            if (o.ItemType != OutputItemType.SPAWN_ACTION)
            {
                o.Name = RepertoireSerializer.ParseElement<string>("name", itemNode, null, parseResult);
            }

            // there is no data node if we're clearing a register because there's no value to set
            if (o.ItemType != OutputItemType.CLEAR_REGISTER)
            {
                // get the data node, this will give us the type
                XmlNode dataNode = itemNode.SelectSingleNode("data");
                // With no data node, ValueType and Values keep the constructor defaults of INTEGER
                // and "0".
                if (dataNode == null)
                {
                    parseResult.Error("Missing data node");
                }
                else
                {
                    // STRING is the fallback type used when the type attribute is absent or fails
                    // to parse.
                    o.ValueType = RepertoireSerializer.ParseAttribute<DataType>("type", dataNode, DataType.STRING, parseResult);
                    switch (o.ValueType)
                    {
                        // only get values from data node if we need it - we already have the data node
                        case DataType.STRING_SELECTION:
                        case DataType.INTEGER_SELECTION:
                        case DataType.NUMBER_SELECTION:
                        case DataType.INTEGER_RANGE:
                        case DataType.NUMBER_RANGE:
                            // Selections may hold any number of elements. Ranges are expected to
                            // hold exactly two, because ToString only formats a range when
                            // Values.Count is 2.
                            o.Values = RepertoireSerializer.ParseElementList<string>("element", dataNode, null, parseResult);
                            break;
                        default:
                            // only one value here, so we don't need the parse helper
                            o.Values = new List<string>();
                            // For a single value, the first child of the data element (normally
                            // its text node) supplies the value. With no child, an empty string is
                            // stored instead, so Values always holds exactly one entry for these
                            // types.
                            if (dataNode.FirstChild != null)
                            {
                                o.Values.Add(dataNode.FirstChild.Value);
                            }
                            else
                            {
                                o.Values.Add("");
                            }
                            break;
                    }
                }
            }
            
            // prepend messages so we know where they came from
            string prefix = "Unnamed Item";
            if (!string.IsNullOrEmpty(o.Name))
            {
                prefix = o.Name;
            }

            PrefixMessages(parseResult, prefix);
            result.AddResult(parseResult);

            return o;
        }
        
        /// <summary>
        /// Writes the output item to XML
        /// </summary>
        /// <param name="writer">The XmlWriter to write to</param>
        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(ItemType.ToString().ToLower());
            
            // The writer emits no name element for set_next_behaviour or spawn_action items. Every
            // other type gets one.
            if (this.ItemType != OutputItemType.SET_NEXT_BEHAVIOUR && this.ItemType != OutputItemType.SPAWN_ACTION)
            {
                RepertoireSerializer.WriteElement<string>(this.Name, "name", writer);
            }

            // clear_register items get no data element at all, which matches the parser skipping
            // the data node for them.
            if (this.ItemType != OutputItemType.CLEAR_REGISTER)
            {
                writer.WriteStartElement("data");
                // The data type is written in lower case with underscores turned into colons, so
                // INTEGER_RANGE becomes "integer:range" and STRING becomes "string".
                writer.WriteAttributeString("type", this.ValueType.ToString().ToLower().Replace('_', ':'));
                if (this.ValueType == DataType.INTEGER_SELECTION
                    || this.ValueType == DataType.NUMBER_SELECTION
                    || this.ValueType == DataType.STRING_SELECTION
                    || this.ValueType == DataType.INTEGER_RANGE
                    || this.ValueType == DataType.NUMBER_RANGE)
                {
                    RepertoireSerializer.WriteElementList<string>(this.Values, "element", writer);
                }
                else if (this.ValueType == DataType.BOOLEAN)// write boolean as text
                {
                    // Values must hold at least one entry here, or indexing Values[0] throws. A
                    // value of "TRUE" is written as "true".
                    writer.WriteString(this.Values[0].ToLower());
                }
                else // write other data as text
                {
                    // Non-list types write only the first value. Any further entries in Values are
                    // not written.
                    writer.WriteString(this.Values[0]);
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Checks that the data within this node matches expected constraints
        /// </summary>
        /// <param name="result">The object being populated with validation results</param>
        internal override void ValidateData(PluginResult result)
        {
            PluginResult validateResult = new PluginResult();
            result.AddResult(validateResult);
        }
    }
}
