/*
 * Edits the repertoires and emote data of one object through the RepertoireManager and
 * EmoteManager singletons, which hold the data while the form shows it and routes edits. Selecting
 * an object loads both managers, then rebuilds the tree and the resource list from them. Each tree
 * node's Tag holds the data object it stands for, which ShowControl, SelectedRepertoire and
 * AddState read, and each resource item's Tag holds its file. Menu edits go to the managers and
 * are followed by RefreshTree; Save validates first, then writes through both managers and the
 * object.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Home.Anim.Emotes;
using Home.Anim.Repertoire;
using Home.Core;
using Home.Object;
using Home.Plugin;
using Action = Home.Anim.Repertoire.Action;

namespace Home.RepertoireEditor
{
    /// <summary>
    /// Main window: the object's repertoires and emote data as a tree on the left, the control for
    /// the selected item on the right, the object's animation resources below the tree. Reads the
    /// object's repertoire resources when an object is selected and writes them, their files and
    /// the object back on Save.
    /// </summary>
    public class RepertoireEditorForm : Form
    {
        /// <summary>
        /// Null until an object is selected; Save writes it only when set.
        /// </summary>
        private IObjectDef m_object;
        private TreeView m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private Panel m_panel = new Panel { Dock = DockStyle.Fill };
        private ListView m_resourceList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };

        public RepertoireEditorForm() : this(null)
        {
        }

        public RepertoireEditorForm(IObjectDef objectDef)
        {
            Text = "Repertoire Editor";
            ClientSize = new System.Drawing.Size(1000, 680);
            // The object manager must exist before its build folder is read below; an existing one
            // is used as it is.
            if (ObjectManager.Instance == null)
            {
                Home.Core.FileUtils.Primer.Initialise();
                ObjectManager.Create();
            }
            // AddResource uses this folder as the file dialog's start folder and as the base of
            // resource paths.
            RepertoireManager.Instance.HDKBuildDir = ObjectManager.BuildFolder;
            EmoteManager.Instance.HDKBuildDir = ObjectManager.BuildFolder;

            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
            SplitContainer left = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            left.Panel1.Controls.Add(m_tree);
            left.Panel2.Controls.Add(m_resourceList);
            m_resourceList.Columns.Add("Animation resource", 130);
            m_resourceList.Columns.Add("File", 160);
            split.Panel1.Controls.Add(left);
            split.Panel2.Controls.Add(m_panel);
            Controls.Add(split);
            // The tree column is 300 px wide and the tree 440 px tall above the resource list.
            split.SplitterDistance = 300;
            left.SplitterDistance = 440;

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Open Object...", null, (s, e) => OpenObject());
            file.DropDownItems.Add("&Save", null, (s, e) => Save());
            file.DropDownItems.Add("&Validate", null, (s, e) => Validate(true));
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            ToolStripMenuItem rep = new ToolStripMenuItem("&Repertoire");
            rep.DropDownItems.Add("&New Repertoire...", null, (s, e) => AddRepertoire(false));
            rep.DropDownItems.Add("&Load Repertoire...", null, (s, e) => AddRepertoire(true));
            rep.DropDownItems.Add("Repertoire &Properties...", null, (s, e) => EditRepertoire());
            rep.DropDownItems.Add("Add &Behaviour", null, (s, e) => AddItem(r => r.AddNewBehaviour()));
            rep.DropDownItems.Add("Add Lo&comotion", null, (s, e) => AddItem(r => r.AddNewLocomotion()));
            rep.DropDownItems.Add("Add &Action", null, (s, e) => AddItem(r => r.AddNewAction()));
            rep.DropDownItems.Add("Add &State", null, (s, e) => AddState());
            // AddItem ignores the returned transition; it starts empty, and RefreshTree lists it
            // as From -> To for editing in its control.
            rep.DropDownItems.Add("Add &Transition", null, (s, e) => AddItem(r => { Transition t = new Transition(); r.AddTransition(t); return t; }));
            ToolStripMenuItem res = new ToolStripMenuItem("Re&sources");
            res.DropDownItems.Add("&Add Animation Resource...", null, (s, e) => AddResource());
            res.DropDownItems.Add("&Remove Animation Resource", null, (s, e) => RemoveResource());
            ToolStripMenuItem emotes = new ToolStripMenuItem("&Emotes");
            emotes.DropDownItems.Add("&New Emote Data...", null, (s, e) => AddEmoteData(false));
            emotes.DropDownItems.Add("&Load Emote Data...", null, (s, e) => AddEmoteData(true));
            menu.Items.AddRange(new ToolStripItem[] { file, rep, res, emotes });
            MainMenuStrip = menu;
            // The menu, added after the split, is docked first and takes the top strip; the
            // fill-docked split gets the rest.
            Controls.Add(menu);

            m_tree.AfterSelect += (s, e) => ShowControl(e.Node);
            m_resourceList.SelectedIndexChanged += (s, e) =>
            {
                // Only a single selection shows a control; events with nothing selected, as when
                // the selection moves, leave the panel as it is.
                if (m_resourceList.SelectedItems.Count == 1)
                {
                    m_panel.Controls.Clear();
                    m_panel.Controls.Add(new ResourceControl(m_resourceList.SelectedItems[0]) { Dock = DockStyle.Fill });
                }
            };
            // the control sets a new file on its item's Tag; the File column shows it once the control is left
            m_panel.ControlRemoved += (s, e) => { foreach (ListViewItem item in m_resourceList.Items) item.SubItems[1].Text = (string)item.Tag; };
            // Without an object the form opens empty until Open Object is used.
            if (objectDef != null)
                SelectObject(objectDef);
        }

        public void SelectObject(IObjectDef objectDef)
        {
            // One result collects the messages of both managers, shown together and only when
            // there are any.
            PluginResult result = new PluginResult();
            m_object = objectDef;
            RepertoireManager.Instance.SelectObject(objectDef, result);
            EmoteManager.Instance.SelectObject(objectDef, result);
            Text = "Repertoire Editor - " + RepertoireManager.Instance.ObjectName;
            ShowMessages(result, false);
            RefreshTree();
            // Rebuilt from the manager so resources of the previous object don't stay listed.
            m_resourceList.Items.Clear();
            foreach (string name in RepertoireManager.Instance.GetResourceList())
                ListResource(name);
        }

        private void ListResource(string name)
        {
            string file = RepertoireManager.Instance.GetResourceFile(name);
            m_resourceList.Items.Add(new ListViewItem(new[] { name, file }) { Tag = file });
        }

        /// <summary>
        /// Adds an animation resource for an .ani file under the build folder, under the name the
        /// manager gives it (renamed in its control).
        /// </summary>
        private void AddResource()
        {
            OpenFileDialog dlg = new OpenFileDialog { Filter = "Animation Files (*.ani)|*.ani", InitialDirectory = RepertoireManager.Instance.HDKBuildDir };
            if (dlg.ShowDialog(this) == DialogResult.OK)
                AddResource(dlg.FileName);
        }

        private void AddResource(string file)
        {
            // A file outside the build folder is refused; inside it, the path is stored relative
            // to that folder and the name the manager returns is listed.
            if (RepertoireManager.Instance.IsValidResourcePath(file))
                ListResource(RepertoireManager.Instance.AddNewResource(PathUtils.GetRelativeDifference(RepertoireManager.Instance.HDKBuildDir, file)));
            else
                MessageBox.Show("The resource file must be located under the Build folder.");
        }

        private void RemoveResource()
        {
            if (m_resourceList.SelectedItems.Count != 1)
                return;
            // The manager is addressed by the item's Text, its first column, which is the resource
            // name.
            RepertoireManager.Instance.RemoveResource(m_resourceList.SelectedItems[0].Text);
            m_resourceList.SelectedItems[0].Remove();
            // Clearing the panel drops a control that may still show the removed resource.
            m_panel.Controls.Clear();
        }

        private void OpenObject()
        {
            // The prompt has no Cancel button; closing its window gives Cancel and opens nothing.
            Form prompt = new Form { Text = "Open Object", ClientSize = new System.Drawing.Size(380, 70), FormBorderStyle = FormBorderStyle.FixedDialog };
            TextBox uuid = new TextBox { Left = 10, Top = 10, Width = 360 };
            Button ok = new Button { Text = "OK", Left = 295, Top = 38, DialogResult = DialogResult.OK };
            prompt.Controls.AddRange(new Control[] { uuid, ok });
            prompt.AcceptButton = ok;
            if (prompt.ShowDialog(this) != DialogResult.OK)
                return;
            // A null result means the manager has no object with the trimmed uuid.
            IObjectDef objectDef = ObjectManager.Instance.GetObject(new Uuid(uuid.Text.Trim()));
            if (objectDef == null)
                MessageBox.Show("No object with the uuid " + uuid.Text);
            else
                SelectObject(objectDef);
        }

        /// <summary>
        /// Writes every repertoire and emote file, then the object's resources and component; on
        /// errors it asks first.
        /// </summary>
        private void Save()
        {
            // Validate(false) shows any messages itself; saving stops only when there are errors
            // and the user does not answer Yes.
            if (!Validate(false) && MessageBox.Show(this, "There are errors. Save anyway?", "Save", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            // A repertoire that fails to write is reported but stops neither the others nor the
            // object writes that follow.
            foreach (RepertoireResource rep in RepertoireManager.Instance.Repertoires)
            {
                if (!rep.SaveRepertoire())
                    MessageBox.Show("Could not write " + rep.File);
            }
            RepertoireManager.Instance.WriteObjectRepertoires();
            EmoteManager.Instance.WriteObjectEmotes();
            // With no object selected only the managers write.
            if (m_object != null)
                m_object.Write();
        }

        /// <summary>
        /// False when any repertoire or emote data has errors; they are shown, and so are warnings
        /// when asked.
        /// </summary>
        private bool Validate(bool showAll)
        {
            PluginResult result = new PluginResult();
            // Each resource is validated before its Result is merged, so the result reflects the
            // current data.
            foreach (RepertoireResource rep in RepertoireManager.Instance.Repertoires)
            {
                rep.Validate();
                result.AddResult(rep.Result);
            }
            foreach (EmoteResource emo in EmoteManager.Instance.Emotes)
            {
                emo.Validate();
                result.AddResult(emo.Result);
            }
            ShowMessages(result, showAll);
            // Only errors decide the outcome; warnings are shown but still count as valid.
            return result.Errors.Count == 0;
        }

        private void ShowMessages(PluginResult result, bool evenWhenEmpty)
        {
            // Every message in result.All is joined one per line, so two messages give a two-line
            // box.
            string text = string.Join(Environment.NewLine, System.Linq.Enumerable.Select(result.All, m => m.Message));
            // With no messages a box appears only when asked, as from the Validate menu.
            if (text.Length > 0 || evenWhenEmpty)
                MessageBox.Show(this, text.Length > 0 ? text : "No problems found.", "Validate");
        }

        private void AddRepertoire(bool load)
        {
            RepertoireForm dlg = new RepertoireForm(load);
            // Failure is reported only when the dialog was accepted and the manager refused; the
            // tree is rebuilt either way.
            if (dlg.ShowDialog(this) == DialogResult.OK &&
                !RepertoireManager.Instance.AddRepertoire(dlg.RepertoireName, dlg.RepertoireFile, dlg.TargetRig, dlg.RepertoireLabel, load))
                MessageBox.Show("Could not " + (load ? "load " : "create ") + dlg.RepertoireFile);
            RefreshTree();
        }

        private void EditRepertoire()
        {
            RepertoireResource rep = SelectedRepertoire();
            if (rep == null)
                return;
            RepertoireForm dlg = new RepertoireForm(rep);
            // The four fields are copied back only on OK; RefreshTree then shows the new name and
            // file name.
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                rep.Name = dlg.RepertoireName;
                rep.File = dlg.RepertoireFile;
                rep.TargetRig = dlg.TargetRig;
                rep.Label = dlg.RepertoireLabel;
                RefreshTree();
            }
        }

        private void AddEmoteData(bool load)
        {
            EmoteDataForm dlg = new EmoteDataForm(load);
            if (dlg.ShowDialog(this) == DialogResult.OK &&
                !EmoteManager.Instance.AddEmoteData(dlg.EmoteDataName, dlg.EmotesFile, dlg.TargetRepertoire, load))
                MessageBox.Show("Could not " + (load ? "load " : "create ") + dlg.EmotesFile);
            RefreshTree();
        }

        private void AddItem(Func<RepertoireResource, object> add)
        {
            RepertoireResource rep = SelectedRepertoire();
            if (rep == null)
            {
                MessageBox.Show("Select a repertoire first.");
                return;
            }
            // The new item appears through RefreshTree, not through the returned value.
            add(rep);
            RefreshTree();
        }

        private void AddState()
        {
            RepertoireResource rep = SelectedRepertoire();
            object owner = m_tree.SelectedNode == null ? null : m_tree.SelectedNode.Tag;
            // For a selected state, the new state goes to its owner: the parent node, whose Tag
            // AddStates set to the behaviour or action.
            if (owner is State)
                owner = m_tree.SelectedNode.Parent.Tag;
            if (rep != null && owner is Action)
                rep.AddNewState((Action)owner);
            else if (rep != null && owner is Behaviour)
                rep.AddNewState((Behaviour)owner);
            else
                MessageBox.Show("Select a behaviour or an action first.");
            RefreshTree();
        }

        private RepertoireResource SelectedRepertoire()
        {
            // Walks up to the nearest repertoire node; a state under a behaviour passes the
            // behaviour node and the untagged Behaviours group before reaching it.
            for (TreeNode node = m_tree.SelectedNode; node != null; node = node.Parent)
            {
                if (node.Tag is RepertoireResource)
                    return (RepertoireResource)node.Tag;
            }
            // Nothing selected, or a selection outside any repertoire such as emote data, still
            // picks the only repertoire when there is exactly one.
            return RepertoireManager.Instance.Repertoires.Count == 1 ? RepertoireManager.Instance.Repertoires[0] : null;
        }

        private void RefreshTree()
        {
            // BeginUpdate and EndUpdate keep the tree from redrawing for each added node.
            m_tree.BeginUpdate();
            // The tree is rebuilt from scratch, so selection and expanded nodes are lost; only
            // repertoire nodes are expanded again.
            m_tree.Nodes.Clear();
            foreach (RepertoireResource rep in RepertoireManager.Instance.Repertoires)
            {
                TreeNode repNode = m_tree.Nodes.Add(rep.Name + " (" + Path.GetFileName(rep.File) + ")");
                repNode.Tag = rep;
                // Group nodes have no Tag, so selecting them shows no control and
                // SelectedRepertoire walks past them.
                TreeNode behaviours = repNode.Nodes.Add("Behaviours");
                TreeNode locomotions = repNode.Nodes.Add("Locomotions");
                foreach (Behaviour b in rep.GetBehaviours())
                {
                    // A behaviour goes under Locomotions when any of its states has at least one
                    // locomotion, else under Behaviours.
                    bool isLocomotion = b.States.Exists(st => st.Locomotions != null && st.Locomotions.Count > 0);
                    AddStates((isLocomotion ? locomotions : behaviours).Nodes.Add(b.Name), b, b.States);
                }
                TreeNode actions = repNode.Nodes.Add("Actions");
                foreach (Action a in rep.GetActions())
                    AddStates(actions.Nodes.Add(a.Name), a, a.States);
                TreeNode transitions = repNode.Nodes.Add("Transitions");
                foreach (Transition t in rep.GetTransitions())
                    transitions.Nodes.Add(t.From + " -> " + t.To).Tag = t;
                repNode.Expand();
            }
            // Emote data nest resource, region, context, group and emote, so an emote node sits
            // four levels below its resource node.
            foreach (EmoteResource emo in EmoteManager.Instance.Emotes)
            {
                TreeNode emoNode = m_tree.Nodes.Add(emo.Name + " (emotes)");
                emoNode.Tag = emo;
                foreach (EmoteRegion region in emo.GetRegions())
                {
                    TreeNode regionNode = emoNode.Nodes.Add(region.Name);
                    regionNode.Tag = region;
                    foreach (EmoteContext context in region.EmoteContexts)
                    {
                        TreeNode contextNode = regionNode.Nodes.Add(context.Name);
                        contextNode.Tag = context;
                        foreach (EmoteGroup group in context.EmoteGroups)
                        {
                            TreeNode groupNode = contextNode.Nodes.Add(group.Name);
                            groupNode.Tag = group;
                            foreach (Emote emote in group.Emotes)
                                groupNode.Nodes.Add(emote.Name).Tag = emote;
                        }
                    }
                }
            }
            m_tree.EndUpdate();
        }

        private static void AddStates(TreeNode node, object owner, System.Collections.Generic.List<State> states)
        {
            // This owner on the node is what ShowControl and AddState read.
            node.Tag = owner;
            foreach (State s in states)
                node.Nodes.Add(s.Name).Tag = s;
        }

        private void ShowControl(TreeNode node)
        {
            // Clearing removes the old control, which also refreshes the File column through
            // ControlRemoved.
            m_panel.Controls.Clear();
            Control control = null;
            if (node.Tag is Action)
                control = new ActionControl(node);
            else if (node.Tag is Behaviour)
                control = new BehaviourControl(node);
            else if (node.Tag is State)
                control = new StateControl(node);
            else if (node.Tag is Transition)
                control = new TransitionControl(node);
            else if (node.Tag is EmoteGroup)
                control = new EmoteGroupControl(node);
            else if (node.Tag is Emote)
                control = new EmoteControl(node, (EmoteResource)node.Parent.Parent.Parent.Parent.Tag);
            // Nodes of other kinds, such as repertoires, regions and contexts, leave the panel
            // empty.
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                m_panel.Controls.Add(control);
            }
        }
    }
}
