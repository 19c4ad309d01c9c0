/*
 * Four dialogs built from SledForm's rows and buttons. SledVarGotoForm lists variable locations
 * and hands back the picked one. SledViewProjectPathsForm shows project settings read-only.
 * SledProjectAutoFilesAddForm scans folders for files to tick. SledTTYFilterForm edits a filter
 * list that the caller passes in; the caller's list is rewritten only when the dialog is accepted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Pridaren.Sled.Shared;

namespace Pridaren.Sled
{
    /// <summary>Lets the user pick one of the places a variable is used.</summary>
    public class SledVarGotoForm : SledForm
    {
        private readonly ListBox m_list = new ListBox();

        public SledVarGotoForm()
            : base("Go To Variable", 420)
        {
            AddRow(null, m_list, 160);
            // Double-clicking an item closes the dialog with OK, just like the OK button. The
            // selection test keeps an empty click from closing it.
            m_list.DoubleClick += (s, e) => { if (m_list.SelectedItem != null) { DialogResult = DialogResult.OK; Close(); } };
            // The predicate given to AddButtons is false while nothing is selected.
            AddButtons(() => m_list.SelectedItem != null);
        }

        /// <summary>
        /// The first location added becomes selected, so SelectedLocation is non-null after any
        /// call.
        /// </summary>
        public void AddLocation(SledVarLocationType location)
        {
            m_list.Items.Add(new Item(location));
            if (m_list.SelectedIndex < 0)
                m_list.SelectedIndex = 0;
        }

        public SledVarLocationType SelectedLocation
        {
            // Null only when the list is empty.
            get { return m_list.SelectedItem == null ? null : ((Item)m_list.SelectedItem).Location; }
        }

        /// <summary>
        /// Wraps a location so the ListBox shows text through ToString while keeping the location
        /// object.
        /// </summary>
        private class Item
        {
            public Item(SledVarLocationType location) { Location = location; }
            public SledVarLocationType Location { get; private set; }
            /// <summary>
            /// Shows file and line, for example "main.lua (42)".
            /// </summary>
            public override string ToString() { return Location.File + " (" + Location.Line + ")"; }
        }
    }

    /// <summary>Shows the project's name, folders and files.</summary>
    public class SledViewProjectPathsForm : SledForm
    {
        private readonly TextBox m_name;
        private readonly TextBox m_projectDir;
        private readonly TextBox m_assetDir;
        private readonly ListBox m_files = new ListBox();

        public SledViewProjectPathsForm()
            : base("Project Paths", 520)
        {
            m_name = AddTextRow("Project:");
            m_projectDir = AddTextRow("Project folder:");
            m_assetDir = AddTextRow("Asset folder:");
            // All three boxes are read-only, because the form only shows these values.
            foreach (TextBox box in new TextBox[] { m_name, m_projectDir, m_assetDir })
                box.ReadOnly = true;
            AddRow("Files:", m_files, 140);
            AddButtons(null);
        }

        public string ProjectName { set { m_name.Text = value; } }
        public string ProjectDirectory { set { m_projectDir.Text = value; } }
        public string AssetDirectory { set { m_assetDir.Text = value; } }

        /// <summary>
        /// Write-only; setting it replaces every row with each file's Path, in the array's order.
        /// </summary>
        public ISledProjectFilesFileType[] ProjectFiles
        {
            set
            {
                m_files.Items.Clear();
                foreach (ISledProjectFilesFileType file in value)
                    m_files.Items.Add(file.Path);
            }
        }
    }

    /// <summary>
    /// Lists the files under some folders (those matching IncludeFileExt) with check boxes;
    /// those whose extension is among CheckFileExt start checked.
    /// </summary>
    public class SledProjectAutoFilesAddForm : SledForm
    {
        private readonly CheckedListBox m_files = new CheckedListBox();

        public SledProjectAutoFilesAddForm()
            : base("Add Files to the Project", 520)
        {
            m_files.CheckOnClick = true;
            AddRow(null, m_files, 240);
            AddButtons(null);
            IncludeFileExt = "*.*";
            CheckFileExt = string.Empty;
        }

        /// <summary>
        /// Used as the search pattern for Directory.GetFiles; the constructor sets it to "*.*",
        /// which matches every file.
        /// </summary>
        public string IncludeFileExt { get; set; }

        /// <summary>Extensions such as ".lua, .txt".</summary>
        public string CheckFileExt { get; set; }

        /// <summary>
        /// Can be called for several folders; each call appends to the list. Subfolders are
        /// searched as well.
        /// </summary>
        public void AddDirectory(string directory)
        {
            List<string> checkedExts = new List<string>();
            // Splits on commas, spaces and semicolons and lowercases each part. For example,
            // ".lua, .TXT" gives ".lua" and ".txt".
            foreach (string ext in CheckFileExt.Split(new char[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries))
                checkedExts.Add(ext.ToLowerInvariant());
            foreach (string file in Directory.GetFiles(directory, IncludeFileExt, SearchOption.AllDirectories))
            {
                // Skips paths already listed, by exact string match, so overlapping folders add no
                // duplicates.
                if (m_files.Items.Contains(file))
                    continue;
                // The extension is lowercased before the lookup, so "a.TXT" starts checked when
                // ".txt" was given.
                m_files.Items.Add(file, checkedExts.Contains(Path.GetExtension(file).ToLowerInvariant()));
            }
        }

        public IEnumerable<string> CheckedFiles
        {
            get
            {
                // Lazy: the checked items are read when the caller enumerates, not when the
                // property is fetched.
                foreach (object file in m_files.CheckedItems)
                    yield return (string)file;
            }
        }
    }

    /// <summary>
    /// Edits the TTY filters: a pattern ('*' for any text), whether matching lines are shown
    /// or hidden, and their colours.
    /// </summary>
    public class SledTTYFilterForm : SledForm
    {
        private readonly ListBox m_list = new ListBox();
        private readonly TextBox m_filter;
        private readonly CheckBox m_pass;
        private readonly Button m_textColor = new Button { Text = "Text colour" };
        private readonly Button m_backColor = new Button { Text = "Background" };
        /// <summary>
        /// The caller's list, held by reference. Accept rewrites its contents; until then only the
        /// ListBox changes.
        /// </summary>
        private List<SledTTYFilter> m_filters = new List<SledTTYFilter>();

        public SledTTYFilterForm()
            : base("TTY Filters", 420)
        {
            AddRow(null, m_list, 120);
            m_filter = AddTextRow("Filter:");
            m_pass = AddCheckRow("Show matching lines (else hide them)");
            m_pass.Checked = true;
            Panel colours = new Panel();
            m_textColor.SetBounds(0, 0, 100, 24);
            m_backColor.SetBounds(106, 0, 100, 24);
            m_textColor.ForeColor = Color.Black;
            m_backColor.BackColor = Color.White;
            // Each colour button keeps its choice in its own ForeColor or BackColor. AddFilter
            // reads the colours from there.
            m_textColor.Click += (s, e) => m_textColor.ForeColor = PickColour(m_textColor.ForeColor);
            m_backColor.Click += (s, e) => m_backColor.BackColor = PickColour(m_backColor.BackColor);
            Button add = new Button { Text = "Add", Bounds = new Rectangle(212, 0, 60, 24) };
            add.Click += (s, e) => AddFilter();
            Button remove = new Button { Text = "Remove", Bounds = new Rectangle(278, 0, 70, 24) };
            // Removes only from the ListBox; the caller's list changes when Accept runs.
            remove.Click += (s, e) => { if (m_list.SelectedIndex >= 0) m_list.Items.RemoveAt(m_list.SelectedIndex); };
            colours.Controls.AddRange(new Control[] { m_textColor, m_backColor, add, remove });
            AddRow(null, colours, 26);
            AddButtons(Accept);
        }

        /// <summary>The list edited; it is changed in place when OK is pressed.</summary>
        public List<SledTTYFilter> TTYFilterList
        {
            get { return m_filters; }
            set
            {
                // Keeps the given list itself, not a copy, so Accept's changes reach the caller.
                m_filters = value;
                m_list.Items.Clear();
                foreach (SledTTYFilter filter in value)
                    m_list.Items.Add(filter);
            }
        }

        /// <summary>
        /// Blank filter text is ignored. The check box picks Pass or Block, and the filter box is
        /// cleared afterwards.
        /// </summary>
        private void AddFilter()
        {
            if (m_filter.Text.Length == 0)
                return;
            m_list.Items.Add(new SledTTYFilter(m_filter.Text, m_pass.Checked ? SledTTYFilterResult.Pass : SledTTYFilterResult.Block, m_textColor.ForeColor, m_backColor.BackColor));
            m_filter.Text = string.Empty;
        }

        private bool Accept()
        {
            // Text typed but never added with Add is still kept when OK is pressed.
            AddFilter();
            m_filters.Clear();
            foreach (SledTTYFilter filter in m_list.Items)
                m_filters.Add(filter);
            // Always returns true; there is nothing to validate.
            return true;
        }

        /// <summary>
        /// Returns the colour passed in when the dialog is cancelled.
        /// </summary>
        private Color PickColour(Color colour)
        {
            using (ColorDialog dialog = new ColorDialog { Color = colour })
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.Color : colour;
        }
    }
}
