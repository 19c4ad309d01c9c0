/*
 * Wraps one repertoire file for the editor. It keeps the parsed Repertoire in m_repertoire and
 * offers add, remove and duplicate operations on its actions, behaviours, states and transitions,
 * giving each new or copied item a name unused among its siblings. Loading happens in the
 * constructor that takes an ObjectLocalResource and ObjectBag, or later through LoadRepertoire.
 * Both of these, and Validate, check referenced animation names against RepertoireManager.Instance
 * and prefix every message in Result with Name. SaveRepertoire writes m_repertoire back to File.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Home.Anim.Repertoire;
using Home.Plugin;
using Home.Object;
using Action = Home.Anim.Repertoire.Action;

#pragma warning disable 0168 // declared but not used.

namespace Home.RepertoireEditor
{
    public class RepertoireResource
    {
        // Target rig of the Resource
        public enum RigType
        {
            /// <summary>
            /// Member order matters: GetTargetRigID casts TargetRig to int and indexes m_rigs, so
            /// Male, Female and Fallback map to entries 0, 1 and 2.
            /// </summary>
            Male,
            Female,
            Fallback
        };
        
        /// <summary>
        /// Rig IDs in RigType order; the ObjectBag constructor compares the bag's "rig" value
        /// against the first two, and GetTargetRigID returns the entry for TargetRig.
        /// </summary>
        string[] m_rigs = {"00000000-00000000-00000010-00000000",
                            "00000000-00000000-00000010-00000001",
                            "00000000-00000000-00000010-00000002"};

        public string File;
        public string Name;
        public string Label;

        public EmoteResource EmoteData;
        public RigType TargetRig;
        public ObjectLocalResource ObjResource;

        /// <summary>
        /// The parsed repertoire that every editing method works on; the list getters hand out its
        /// live lists, so changes made through them also reach what SaveRepertoire writes.
        /// </summary>
        private Repertoire m_repertoire;

        /// <summary>
        /// Collects warnings and errors; Validate swaps in a new instance, so a reference taken
        /// earlier stops receiving messages after the next Validate.
        /// </summary>
        public PluginResult Result;

        // Constructors
        public RepertoireResource(string name, string file, RigType targetRig, string label)
        {
            Name = name;
            File = file;
            Label = label;
            TargetRig = targetRig;

            // Starts from an empty repertoire rather than reading File, so any existing contents
            // are ignored unless LoadRepertoire runs.
            m_repertoire = new Repertoire();

            ObjResource = new ObjectLocalResource(name, "repertoire", file, true, null);

            Result = new PluginResult();

            // A read-only file is only a warning; construction continues, and SaveRepertoire does
            // not check this again.
            if (!CanWrite())
            {
                Result.Warning("The following file is read-only. Please change permissions or select a different file:\n"
                               + File);
            }
        }

        /// <summary>
        /// Name and Label come from the bag's "repertoire_resource" and "label" entries, the path
        /// from the resource, and the repertoire is parsed from that path.
        /// </summary>
        public RepertoireResource(ObjectLocalResource objres, ObjectBag objbag)
        {
            ObjResource = objres;
            Name = (String) objbag["repertoire_resource"];
            Label = (String) objbag["label"];
            File = objres.FullFilePath;

            Result = new PluginResult();

            m_repertoire = RepertoireSerializer.ReadFromFile(File,Result);

            // When parsing fails the constructor stops here: the read's messages get no Name
            // prefix, no resource checks run, TargetRig keeps its default Male, and m_repertoire
            // stays null until LoadRepertoire succeeds.
            if (m_repertoire == null) return;

            if (!CanWrite())
            {
                Result.Warning("The following file is read-only. Please change permissions or select a different file:\n"
                               + File);
            }

            // Each referenced animation name must be known to RepertoireManager; an unknown one is
            // recorded as an error but does not stop construction.
            List<String> aniList = m_repertoire.ListAnimResources();

            foreach (String aniRes in aniList)
            {
                if (!RepertoireManager.Instance.ResourceExists(aniRes))
                {
                    Result.Error("Referencing unknown animation resource: "+ aniRes);
                }
            }



            // Tags each message with the repertoire it came from, e.g. "Idle | Referencing unknown
            // animation resource: walk".
            foreach (PluginMessage msg in Result.All)
            {
                    msg.Message = Name + " | " + msg.Message;
            }

            String rigId = (String) objbag["rig"];

            // Any rig value other than the first two IDs, including null, ends up as Fallback.
            if (rigId == m_rigs[0])
            {
                TargetRig = RigType.Male;
            }
            else if (rigId == m_rigs[1])
            {
                TargetRig = RigType.Female;
            }
            else
            {
                TargetRig = RigType.Fallback;
            }
        }

        // Get Actions And Behaviours
        public List<Action> GetActions()
        {
            // Returns the live list, not a copy, so items added through it skip the naming done by
            // AddNewAction.
            return m_repertoire.Actions;
        }

        public List<Behaviour> GetBehaviours()
        {
            return m_repertoire.Behaviours;
        }

        public List<Transition> GetTransitions()
        {
            return m_repertoire.Transitions;
        }
        
        // add and remove actions from this resource 
        public bool AddAction(Action a)
        {
            // No duplicate or name check is made, so the same object or a clashing name can be
            // added; the result is always true.
            m_repertoire.Actions.Add(a);

            return true;
        }

        public Action AddNewAction()
        {
            Action a = new Action();
            // The name is chosen before the action joins the list, so it is unique among the
            // actions already present.
            a.Name = GetNewActionName();

            m_repertoire.Actions.Add(a);

            return a;
        }

        public bool RemoveAction(Action a)
        {
            // Contains and Remove use the element type's equality; false means nothing was
            // removed.
            if (m_repertoire.Actions.Contains(a))
            {
                m_repertoire.Actions.Remove(a);

                return true;
            }

            return false;
        }


        public Action DuplicateAction(Action a)
        {
            // The copy comes from Action's copy constructor and only its name changes: duplicating
            // "Walk" gives "Copy of Walk", or "Copy of Walk_2" if that name is taken.
            Action newaction = new Action(a);
            newaction.Name = GetDuplicateActionName(a.Name);

            m_repertoire.Actions.Add(newaction);

            return newaction;
        }

        // add and remove behaviours from this resource 
        public bool AddBehaviour(Behaviour b)
        {
            m_repertoire.Behaviours.Add(b);

            return true;
        }

        public Behaviour AddNewBehaviour()
        {
            Behaviour b = new Behaviour();
            b.Name = GetNewBehaviourName();

            m_repertoire.Behaviours.Add(b);

            return b;
        }

        public Behaviour AddNewLocomotion()
        {
            Behaviour b = new Behaviour();
            // Locomotions are stored as ordinary behaviours; only the default name differs, and it
            // is checked against all behaviour names, so behaviours and locomotions share one name
            // space.
            b.Name = GetNewLocomotionName();

            m_repertoire.Behaviours.Add(b);

            return b;
        }

        public bool RemoveBehaviour(Behaviour b)
        {
            if (m_repertoire.Behaviours.Contains(b))
            {
                m_repertoire.Behaviours.Remove(b);

                return true;
            }

            return false;
        }

        public Behaviour DuplicateBehaviour(Behaviour b)
        {
            // Copied with Behaviour's copy constructor and renamed as in DuplicateAction; the copy
            // goes to the end of the behaviour list.
            Behaviour newbeh = new Behaviour(b);
            newbeh.Name = GetDuplicateBehaviourName(b.Name);

            m_repertoire.Behaviours.Add(newbeh);

            return newbeh;
        }


        // Adds a new state to parent action a
        // Handle Naming of states
        public State AddNewState(Action parent)
        {
            State s = new State();
            // Names only need to be unique within this parent, which is not checked to belong to
            // this repertoire; a null parent throws when its States are read.
            s.Name = GetNewStateName(parent);

            parent.States.Add(s);

            return s;
        }

        public State AddNewState(Behaviour parent)
        {
            State s = new State();
            s.Name = GetNewStateName(parent);

            parent.States.Add(s);

            return s;
        }

        // Duplicate State s into parent
        public State DuplicateState(Action parent, State s)
        {
            // Returns null rather than throwing when an argument is null or s is not one of
            // parent's states, so callers must check the result.
            if ((parent == null) || (s == null))
            {
                return null;
            }

            if (!parent.States.Contains(s))
            {
                return null;
            }

            State newState = new State(s);
            // The copy is renamed to something like "Copy of Idle" that is unused among parent's
            // states, then appended after them.
            newState.Name = GetDuplicateStateName(parent, s.Name);

            parent.States.Add(newState);

            return newState;
        }

        public State DuplicateState(Behaviour parent, State s)
        {
            if ((parent == null) || (s == null))
            {
                return null;
            }

            if (!parent.States.Contains(s))
            {
                return null;
            }

            State newState = new State(s);
            newState.Name = GetDuplicateStateName(parent, s.Name);

            parent.States.Add(newState);

            return newState;
        }




        public bool AddTransition(Transition b)
        {
            // Transitions are appended without checks; the resource names they use are only
            // checked by Validate.
            m_repertoire.Transitions.Add(b);

            return true;
        }

        public bool RemoveTransition(Transition b)
        {
            if (m_repertoire.Transitions.Contains(b))
            {
                m_repertoire.Transitions.Remove(b);

                return true;
            }

            return false;
        }


        public void Validate()
        {
            Result = new PluginResult();

            // Names come from the in-memory repertoire, so unsaved edits are checked as well.
            String[] resList = GetAniResourceList();

            foreach (String resname in resList)
            {
                if (!RepertoireManager.Instance.ResourceExists(resname))
                {
                    Result.Error("The following animation resource is referenced by this repertoire but does not exist: " + resname);
                }
            }


            // The repertoire's own structural checks write into the same Result before the Name
            // prefix is applied to every message.
            m_repertoire.Validate(Result);

            foreach (PluginMessage msg in Result.All)
            {
                msg.Message = Name + " | " + msg.Message;
            }
        }

        /// <summary>
        /// Gathers each distinct, non-empty resource name in first-seen order: from behaviour
        /// states' animations, then action states' animations, then each transition's From, To and
        /// Via. For example, two states using "walk" plus a transition from "walk" to "run" give
        /// ["walk", "run"].
        /// </summary>
        private String[] GetAniResourceList()
        {
            List<string> resourceList = new List<string>();

            foreach (Behaviour beh in m_repertoire.Behaviours)
            {
                foreach (State state in beh.States)
                {
                    foreach (Animation ani in state.Animations)
                    {
                        if (!String.IsNullOrEmpty(ani.Resource) && !resourceList.Contains(ani.Resource))
                        {
                            resourceList.Add(ani.Resource);
                        }
                    }
                }
            }

            foreach (Action action in m_repertoire.Actions)
            {
                foreach (State state in action.States)
                {
                    foreach (Animation ani in state.Animations)
                    {
                        if (!String.IsNullOrEmpty(ani.Resource) && !resourceList.Contains(ani.Resource))
                        {
                            resourceList.Add(ani.Resource);
                        }
                    }
                }
            }

            foreach (Transition tran in m_repertoire.Transitions)
            {
                if (!String.IsNullOrEmpty(tran.From) && !resourceList.Contains(tran.From))
                {
                    resourceList.Add(tran.From);
                }

                if (!String.IsNullOrEmpty(tran.To) && !resourceList.Contains(tran.To))
                {
                    resourceList.Add(tran.To);
                }

                // Via may be null, so it is tested before its Resource is read.
                if ((tran.Via != null) && (!String.IsNullOrEmpty(tran.Via.Resource)) && !resourceList.Contains(tran.Via.Resource))
                {
                    resourceList.Add(tran.Via.Resource);
                }
            }

            return resourceList.ToArray();

        }


        public bool LoadRepertoire()
        {
            // Clearing the same object, rather than replacing it, means the prefixing passes below
            // touch only this load's messages, so none gets a second Name prefix.
            Result.All.Clear();

            Repertoire rep = null;

            // Any exception from reading is swallowed and then handled like a null read.
            try
            {
                rep = RepertoireSerializer.ReadFromFile(File, Result);
            }
            catch {
            }

            // On failure m_repertoire is left unchanged, so the editor keeps its previous
            // contents; only the read's messages are prefixed before returning false.
            if (rep == null)
            {
                foreach (PluginMessage msg in Result.All)
                {
                    msg.Message = Name + " | " + msg.Message;
                }

                return false;
            }

            // go through all of the resources in the repertoire and validate 
            List<String> aniList = rep.ListAnimResources();

            // Unknown resources are reported as errors but still count as a successful load.
            foreach (String aniRes in aniList)
            {
                if (!RepertoireManager.Instance.ResourceExists(aniRes))
                {
                    Result.Error("Referencing unknown animation resource: " + aniRes);
                }
            }
                        
            foreach (PluginMessage msg in Result.All)
            {
                msg.Message = Name + " | " + msg.Message;
            }
            
            m_repertoire = rep;
            return true;
        }

        public bool CanWrite()
        {
            // FileInfo.IsReadOnly reflects only the file's read-only attribute, not directory
            // permissions or locks.
            FileInfo fi = new FileInfo(File);

            return !fi.IsReadOnly;
        }

        public bool SaveRepertoire()
        {
            // A null or empty path returns false without writing; the read-only state is not
            // checked here, so the serializer's return value decides the result.
            if (String.IsNullOrEmpty(File))
            {
                return false;
            }

            return RepertoireSerializer.WriteToFile(m_repertoire, File);
        }

        public string GetTargetRigID()
        {
            // Indexes m_rigs by the enum's numeric value; for example, Female (1) returns the
            // second ID.
            return m_rigs[(int) TargetRig];
        }


        // --- Internal Naming Functions ---
        private string GetNewActionName()
        {
            // Names are compared by List.Contains with default string equality, which is ordinal
            // and case-sensitive, so "new action" does not clash with "New Action".
            List<string> names = new List<string>();

            foreach (Action a in m_repertoire.Actions)
            {
                names.Add(a.Name);
            }

            String def_base_name = "New Action";
            String def_name = def_base_name;
            // Suffixes start at 2 and count up to the first free name: with "New Action" and "New
            // Action_2" taken, the result is "New Action_3". A lone "New Action_2" does not stop
            // "New Action" itself from being returned.
            int i = 2;
            while (names.Contains(def_name))
            {
                def_name = def_base_name + "_" + i;
                i++;
            }

            return def_name;
        }

        private string GetDuplicateActionName(string name)
        {
            List<string> names = new List<string>();

            foreach (Action a in m_repertoire.Actions)
            {
                names.Add(a.Name);
            }

            // The prefix is always added, so copying "Copy of Run" gives "Copy of Copy of Run",
            // suffixed _2, _3 and so on if that is taken.
            String base_name = "Copy of " + name;
            String newname = base_name;
            int i = 2;

            while (names.Contains(newname))
            {
                newname = base_name + "_" + i;
                i++;
            }

            return newname;

        }

        private string GetNewBehaviourName()
        {
            List<string> names = new List<string>();

            foreach (Behaviour a in m_repertoire.Behaviours)
            {
                names.Add(a.Name);
            }

            // Same suffix scheme as for actions, over all behaviour names.
            String def_base_name = "New Behaviour";
            String def_name = def_base_name;
            int i = 2;
            while (names.Contains(def_name))
            {
                def_name = def_base_name + "_" + i;
                i++;
            }

            return def_name;
        }

        private string GetNewLocomotionName()
        {
            List<string> names = new List<string>();

            foreach (Behaviour a in m_repertoire.Behaviours)
            {
                names.Add(a.Name);
            }

            String def_base_name = "New Locomotion";
            String def_name = def_base_name;
            int i = 2;
            while (names.Contains(def_name))
            {
                def_name = def_base_name + "_" + i;
                i++;
            }

            return def_name;
        }
        private string GetDuplicateBehaviourName(string name)
        {
            List<string> names = new List<string>();

            // Checked against every behaviour, including locomotions.
            foreach (Behaviour a in m_repertoire.Behaviours)
            {
                names.Add(a.Name);
            }

            String base_name = "Copy of " + name;
            String newname = base_name;
            int i = 2;

            while (names.Contains(newname))
            {
                newname = base_name + "_" + i;
                i++;
            }

            return newname;
        }
        
        private String GetNewStateName (Action a)
        {
            List<string> names = new List<string>();
            // Only this parent's states are gathered, so two actions can each hold a state named
            // "New State".
            foreach (State s in a.States)
            {
                names.Add(s.Name);
            }

            String def_base_name = "New State";
            String def_name = def_base_name;
            int i = 2;
            while (names.Contains(def_name))
            {
                def_name = def_base_name + "_" + i;
                i++;
            }

            return def_name;

        }

        private String GetNewStateName (Behaviour b)
        {
            List<string> names = new List<string>();
            foreach (State s in b.States)
            {
                names.Add(s.Name);
            }

            String def_base_name = "New State";
            String def_name = def_base_name;
            int i = 2;
            while (names.Contains(def_name))
            {
                def_name = def_base_name + "_" + i;
                i++;
            }

            return def_name;

        }

        /// <summary>
        /// Copy names for states are unique within the parent action; each loop pass tries the next
        /// number until one is unused.
        /// </summary>
        private String GetDuplicateStateName (Action a, String name)
        {
            List<string> names = new List<string>();
            foreach (State s in a.States)
            {
                names.Add(s.Name);
            }

            String base_name = "Copy of " + name;
            String newname = base_name;
            int i = 2;

            while (names.Contains(newname))
            {
                newname = base_name + "_" + i;
                i++;
            }

            return newname;
        }

        private String GetDuplicateStateName (Behaviour b, String name)
        {
            List<string> names = new List<string>();
            foreach (State s in b.States)
            {
                names.Add(s.Name);
            }

            // For example, with "Copy of Idle" already in b, duplicating "Idle" yields "Copy of
            // Idle_2".
            String base_name = "Copy of " + name;
            String newname = base_name;
            int i = 2;

            while (names.Contains(newname))
            {
                newname = base_name + "_" + i;
                i++;
            }

            return newname;
        }



    }
}
