/*
 * Builds the list of pipeline views the wizard shows, one per pipeline that the current profile
 * may use. Load walks each pipeline's process references and DCC command references and buckets
 * them into named groups, so each view holds groups, and each group holds the processes and DCC
 * commands that share a group name. Views that end up with no groups are dropped, and the
 * remaining views are sorted by DisplayIndex. Group lookups use the GroupList string indexer,
 * which returns null when nothing matches, while the PipelineViews string indexer throws instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PipelineLib;

namespace ExportWizard
{
    public class PipelineView
    {
        private String _id;
        private GroupList _groups = new GroupList();

        public String Id  {
            get { return _id; }
            set { _id = value; }
        }

        public String LocalisedCaption
        {
            get { return Localisation.Localiser.GetString("Profiles", this.Id, "Caption"); }
        }

        public GroupList Groups
        {
            get { return _groups; }
            set { _groups = value; }
        }

        public int DisplayIndex { get; set; }

        public PipelineView()
        {
        }

        public class Group
        {
            private String _id;
            private List<DccCommand> _dccCommands = new List<DccCommand>();
            private List<Process> _processes = new List<Process>();
            private UiOverride _uiOverride;

            /// <summary>
            /// Doubles up as the localised caption for the group
            /// </summary>
            public String Id
            {
                get { return _id; }
                set { _id = value; }
            }

            public String LocalisedDescription
            {
                get { return Localisation.Localiser.GetString("Pipelines", this.Id, "Description"); }
            }

            public List<DccCommand> DccCommands
            {
                get { return _dccCommands; }
                set { _dccCommands = value; }
            }

            public List<Process> Processes
            {
                get { return _processes; }
                set { _processes = value; }
            }

            public UiOverride UiOverride
            {
                get { return _uiOverride; }
                set { _uiOverride = value; }
            }

            /// <summary>
            /// Gets the total by adding up the DynamicArgRequestList counts of every process in the
            /// group. A group with no processes gives 0.
            /// </summary>
            public int GetNumDynArgs(HomePipeline homePipeline)
            {
                int argCount = 0;
                foreach(Process process in this.Processes)
                {
                    argCount += process.DynamicArgRequestList.Count;
                }
                return argCount;
            }
        }

        /// <summary>
        /// Lookup by Id is a linear scan that returns the first match. Ids are kept unique only
        /// because Load checks for an existing group before adding a new one.
        /// </summary>
        public class GroupList : List<Group>
        {
            public Group this[String index]
            {
                get
                {
                    foreach (Group group in this)
                    {
                        if (group.Id == index) return group;
                    }

                    // Load depends on this null result to decide whether a new group has to be
                    // created.
                    return null;
                }
            }
        }
    }

    public class PipelineViews : List<PipelineView>
    {
        public PipelineView this[String index]
        {
            get
            {
                foreach (PipelineView view in this)
                {
                    if (view.Id == index)
                    {
                        return view;
                    }
                }

                // Unlike GroupList, an unknown Id here is treated as an error and does not return
                // null.
                throw new IndexOutOfRangeException(index);
            }
        }

        public static PipelineViews Load(HomePipeline homePipeline)
        {
            // Any profile type other than Internal is treated as "External".
            String profile = (Home.Core.Config.Instance.Profile == Home.Core.Config.ProfileType.Internal ? "Internal" : "External");

            PipelineViews pipelineViews = new PipelineViews();

            // setup one view per pipeline
            foreach (Pipeline pipeline in homePipeline.PipelineSet)
            {
                // do we have a profile for this pipeline? and if so, are we allowed to use this pipeline with this profile?
                if (pipeline.Profile != null)
                {
                    // If so, do we not have that profile enabled?
                    String[] profiles = pipeline.Profile.Split("|".ToCharArray());
                    // A pipeline with a null Profile is kept for every profile. Otherwise the
                    // value is a '|'-separated list matched exactly, so "Internal|External" admits
                    // both profiles and "internal" admits neither.
                    List<String> profilesList = new List<String>(profiles);
                    if (!profilesList.Contains(profile))
                    {
                        // Yes. So skip this pipeline. It's not for us.
                        continue;
                    }
                }
                PipelineView pipelineView = new PipelineView();
                pipelineView.Id = pipeline.Name;
                pipelineView.DisplayIndex = pipeline.DisplayIndex;

                // iterate around processes in this pipeline
                foreach (ProcessReference processRef in pipeline.ProcessSet)
                {
                    // References with a null Group are left out of the view.
                    if (processRef.Group != null)
                    {
                        // find or add the group
                        PipelineView.Group group = pipelineView.Groups[processRef.Group];
                        if (group == null) 
                        { 
                            group = new PipelineView.Group(); 
                            group.Id = processRef.Group;
                            // Only groups first created from a process reference get a UiOverride.
                            // Processes are handled before DCC commands, so a group shared by both
                            // still gets its override.
                            group.UiOverride = pipeline.UiOverrides.GetMatch(processRef.Group, profile);
                            pipelineView.Groups.Add(group);
                        }

                        group.Processes.Add(processRef.Process);
                    }
                }

                // iterate around dcc commands in this pipeline
                foreach (DccCommandReference dccCommandRef in pipeline.DccCommands)
                {
                    if (dccCommandRef.Group != null)
                    {
                        // find or add the group
                        PipelineView.Group group = pipelineView.Groups[dccCommandRef.Group];
                        if (group == null) 
                        { 
                            group = new PipelineView.Group(); 
                            group.Id = dccCommandRef.Group;
                            // A group that only DCC commands create is left with a null
                            // UiOverride.
                            pipelineView.Groups.Add(group);
                        }

                        group.DccCommands.Add(dccCommandRef.Command);
                    }
                }
                // add this view, but only if we have groups to put in it
                if (pipelineView.Groups.Count > 0)
                {
                    pipelineViews.Add(pipelineView);
                }
            }

            // sort by display index
            pipelineViews.Sort(delegate(PipelineView pv1, PipelineView pv2)
            {
                // Gives ascending DisplayIndex, so for example indices 3 and 1 put the view with 1
                // first. List.Sort is not stable, so views with equal indices may come out in any
                // order.
                return pv1.DisplayIndex - pv2.DisplayIndex;
            }
            );

            return pipelineViews;
        }
    }
}
