using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Home.Object.Search;

namespace Home.Object
{
    /// <summary>
    /// Thumbnail browser over the finder's results. Each ListView item's Tag holds the object's
    /// Uuid, and its image index equals its position in m_infoList.
    /// </summary>
    public class ObjectBrowser : System.Windows.Forms.UserControl
    {
        // Constants
        const int ms_kThumbnailWidth = 64;
        /// <summary>
        /// ImageList scales every thumbnail to this size, whatever size the source image has.
        /// </summary>
        const int ms_kThumbnailHeight = 64;

        // Member variables
        private Uuid                        m_selectedObjectUuid;
        /// <summary>
        /// Index order matches the ListView items, and the selection handler relies on that to map
        /// an index back to a Uuid.
        /// </summary>
        private IList<ObjectInfo>           m_infoList;
        /// <summary>
        /// Base filters supplied by the caller. Every rebuild of the finder's filter list starts
        /// from these before any name or component filter is added.
        /// </summary>
        private List<SearchFilter>          m_searchFilters;
        private System.Windows.Forms.ComboBox m_filterComboBox;
        private System.Windows.Forms.ProgressBar m_progressBar;
        private Finder                      m_finder;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView BrowserListView;
        private System.IO.FileSystemWatcher ObjectFolderWatcher;

        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectBrowser() : this(new List<SearchFilter>())
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectBrowser(List<SearchFilter> filters)
        {
            this.InitializeComponent();

            // Size and colour depth are set before any image is added. A designer-supplied image
            // list is kept as is.
            if (BrowserListView.LargeImageList == null)
            {
                BrowserListView.LargeImageList       = new ImageList();
                BrowserListView.LargeImageList.ImageSize  = new Size(ms_kThumbnailWidth, ms_kThumbnailHeight);
                BrowserListView.LargeImageList.ColorDepth = ColorDepth.Depth24Bit;
            }

            // Set up File Progress Bar for use
            if (BrowserProgressBar != null)
            {
                // The range is 0 to 100 because progress events assign their percentage straight
                // to Value, and ProgressBar throws on values outside the range.
                BrowserProgressBar.Minimum              = 0;
                BrowserProgressBar.Maximum              = 100;
                BrowserProgressBar.Style                = ProgressBarStyle.Continuous;
                BrowserProgressBar.Value                = 0;
            }

            BrowserListView.View                    = View.LargeIcon;
            BrowserListView.MultiSelect             = false;

            // Initialise if we have been set up to use a manager
            if (ObjectManager.Instance != null)
            {
                // A null filter list becomes an empty one so later AddRange calls always get a
                // list.
                if(filters != null)
                {
                    m_searchFilters = filters;
                }
                else
                {
                    m_searchFilters = new List<SearchFilter>();
                }

                // Starts the first asynchronous search. The bar stays shown until
                // OnFindObjectsComplete hides it.
                Initialise();

                if (BrowserProgressBar != null && !BrowserProgressBar.Visible)
                {
                    BrowserProgressBar.Show();
                }
            }

            BrowserListView.SelectedIndexChanged += new EventHandler(BrowserListView_SelectedIndexChanged);

            m_selectedObjectUuid = null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filterBox">The combobox to use for the filter.</param>
        public ObjectBrowser(ComboBox filterBox) : this(new List<SearchFilter>())
        {
            m_filterComboBox = filterBox;
            this.InitialiseFilterComboBox();
        }

        /// <summary>
        /// Clear the existing objects and rebuild the list
        /// </summary>
        public void Reset()
        {
            // Cancel outstanding work on the previous finder before a new one replaces it.
            if (m_finder != null)
            {
                m_finder.CancelAllTasks();
            }

            m_finder = null;
            // Create may return null, in which case no handlers are hooked and nothing starts.
            // Unlike Initialise, this calls RebuildDB and does not copy m_searchFilters into the
            // finder.
            m_finder = Finder.Create(true);

            if (m_finder != null)
            {
                // Hookup callback
                m_finder.FinderComplete         += this.OnFindObjectsComplete;
                m_finder.ProgressChanged        += this.OnFindObjectsProgress;
                m_finder.FinderBeginRefresh     += this.OnFinderBeginRefresh;
                m_finder.FinderRefreshed        += this.OnFinderRefreshed;
                m_finder.UpdateComplete         += this.Instance_OnUpdateComplete;

                m_finder.RebuildDB();
            }

        }

        /// <summary>
        /// Initialise
        /// </summary>
        public void Initialise()
        {
            Trace.WriteLine("ObjEd: Initialise ObjectBrowser");

            if(m_finder != null)
            {
                m_finder.CancelAllTasks();
            }

            m_finder = null;
            m_finder = Finder.Create(true);

            if (m_finder != null)
            {
                // Hookup callback
                m_finder.FinderComplete     += this.OnFindObjectsComplete;
                m_finder.ProgressChanged    += this.OnFindObjectsProgress;
                m_finder.FinderBeginRefresh += this.OnFinderBeginRefresh;
                m_finder.FinderRefreshed    += this.OnFinderRefreshed;
                // Database change notifications are routed into Refresh, which reruns the current
                // search.
                m_finder.UpdateComplete     += this.Instance_OnUpdateComplete;

                // Make sure to setup the full list of filters not just the custom filters
                m_finder.SearchFilters.AddRange(m_searchFilters);

                // Mark as dirty and start a search
                m_finder.SetDirty();
                m_finder.FindObjectInfosAsync();
            }
        }

        /// <summary>
        /// When the database detects updates, refresh
        /// </summary>
        private void Instance_OnUpdateComplete(object sender, Home.ObjectDB.HomeObjectDBUpdateEventArgs args)
        {
            this.Refresh();
        }

        /// <summary>
        /// Refresh
        /// </summary>
        public void Refresh()
        {
            // m_finder must already exist here. Only Initialise and Reset create it.
            if(ObjectManager.Instance != null)
            {
                Trace.WriteLine("ObjEd: Refresh ObjectBrowser");

                // Make sure to setup the full list of filters not just the custom filters
                AddMissingBaseFilters();

                // Mark as dirty and start a search
                m_finder.SetDirty();
                // Results arrive in OnFindObjectsComplete, which rebuilds the list and hides the
                // bar.
                m_finder.FindObjectInfosAsync();

                // If no progress bar shown advise file discovery in progress
                if (BrowserProgressBar != null && !BrowserProgressBar.Visible)
                {
                    BrowserProgressBar.Show();
                }
            }
        }

        /// <summary>
        /// Refresh with a blocking call mechanism, will send callback event when done.
        /// </summary>
        public void RefreshSync()
        {
            if (ObjectManager.Instance != null)
            {
                Trace.WriteLine("ObjEd: RefreshSync ObjectBrowser");

                // Make sure to setup the full list of filters not just the custom filters
                AddMissingBaseFilters();

                // Mark as dirty and start a search
                m_finder.SetDirty();
                // Blocks until the search finishes, then builds the list directly.
                // OnFindObjectsComplete never reads its argument, so null is passed.
                m_finder.FindObjectInfos();

                OnFindObjectsComplete(null);
            }
        }

        /// <summary>
        /// Adds each base filter that the finder does not already hold.
        /// </summary>
        private void AddMissingBaseFilters()
        {
            foreach (SearchFilter filter in m_searchFilters)
            {
                if (!m_finder.SearchFilters.Contains(filter))
                {
                    m_finder.SearchFilters.Add(filter);
                }
            }
        }

        /// <summary>
        /// Disable realtime updates from the ObjectDB, if browser dialog is launched from a parent object this is a very useful optimization.
        /// </summary>
        public void DisableUpdates()
        {
            // Acts on the shared HomeObjectDBManager.Instance, so every listener stops getting
            // realtime updates until EnableUpdates is called.
            Home.ObjectDB.HomeObjectDBManager.Instance.DisableRealtimeUpdates();
        }

        /// <summary>
        /// Enable realtime updates from the ObjectDB, if browser dialog is exiting a parent object this is a very useful optimization.
        /// </summary>
        public void EnableUpdates()
        {
            Home.ObjectDB.HomeObjectDBManager.Instance.EnableRealtimeUpdates();
        }

        /// <summary>
        /// Initialise the combo box.
        /// </summary>
        private void InitialiseFilterComboBox()
        {
            // Runs on every FilterComboBox assignment and adds items and handlers each time. Entry
            // 0 is the "None" phrase, which the selection handler treats as no component filter.
            if (FilterComboBox != null && ObjectManager.Instance != null)
            {
                // Populate the component filter combo box
                FilterComboBox.Items.Add(ApplicationLocalisation.Instance.GetPhrase("None"));

                ComponentDefinition componentDef;
                ObjectAnnotations   annotations;
                // Each metadata string of each available component becomes one
                // MetadataSearchFilter entry. A string shared by several components appears once
                // per component.
                foreach (string componentName in ObjectManager.Instance.AvailableComponents)
                {
                    componentDef = ObjectManager.Instance.GetComponentDefinition(componentName);

                    annotations = new ObjectAnnotations(componentDef.ComplexType);

                    foreach (string str in annotations.Metadata)
                    {
                        FilterComboBox.Items.Add(new Search.MetadataSearchFilter(str));
                    }
                }

                // Index 0 is selected before the handlers are attached, so this initial selection
                // starts no search.
                FilterComboBox.SelectedIndex = 0;
                FilterComboBox.TextChanged  += new EventHandler(FilterComboBox_TextChanged);
                FilterComboBox.SelectedIndexChanged += new EventHandler(FilterComboBox_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Items and images are cleared together because each item's image index is its position in
        /// the image list.
        /// </summary>
        private void ClearListView()
        {
            if (BrowserListView.Items != null)
            {
                BrowserListView.Items.Clear();
            }

            if (BrowserListView.LargeImageList != null)
            {
                BrowserListView.LargeImageList.Images.Clear();
            }
        }

        private void UpdateNameFilter(object sender, EventArgs e)
        {
            if (FilterComboBox != null)
            {
                // A name filter applies only when the selection is neither a component filter nor
                // the "None" entry. Otherwise the component selection decides the filters.
                if (FilterComboBox.SelectedItem == null || (!(FilterComboBox.SelectedItem is SearchFilter) && FilterComboBox.SelectedItem.ToString() != ApplicationLocalisation.Instance.GetPhrase("None")))
                {
                    // The filter list is rebuilt from the base filters, so at most one name filter
                    // is active and the previous one is dropped.
                    this.m_finder.SearchFilters.Clear();
                    this.m_finder.SearchFilters.AddRange(m_searchFilters);
                    this.m_finder.SearchFilters.Add(new NameFilter(FilterComboBox.Text));

                    // Mark as dirty and start a search
                    m_finder.SetDirty();
                    m_finder.FindObjectInfosAsync();

                    // Have to ensure we show the file discovery is in progress
                    if (BrowserProgressBar != null && !BrowserProgressBar.Visible)
                    {
                        BrowserProgressBar.Show();
                    }

                }
            }
        }

        /// <summary>
        /// Viewport
        /// </summary>
        public ListView BrowserList
        {
            get { return this.BrowserListView; }
        }

        /// <summary>
        /// Component filter combobox
        /// </summary>
        public ComboBox FilterComboBox
        { 
            get
            {
                return m_filterComboBox;
            }
            set
            {
                m_filterComboBox = value;
                this.InitialiseFilterComboBox();
            }
        }

        /// <summary>
        /// Progress Bar
        /// </summary>
        public ProgressBar BrowserProgressBar
        { 
            get
            {
                return m_progressBar;
            }
            set
            {
                m_progressBar = value;
            }
        }

        /// <summary>
        /// Selected UUID accessor
        /// </summary>
        public Uuid SelectedObjectUuid
        {
            get
            {
                return m_selectedObjectUuid;
            }
            set 
            {
                // Clearing the selection raises SelectedIndexChanged, whose handler writes
                // m_selectedObjectUuid. The new value is therefore stored only after the clear.
                this.BrowserListView.SelectedItems.Clear();
                this.BrowserListView.SelectedIndices.Clear();

                m_selectedObjectUuid = value;

                if(m_selectedObjectUuid != null)
                {
                    foreach (ListViewItem curItem in BrowserListView.Items)
                    {
                        // Tag holds each item's Uuid. A value with no matching item selects
                        // nothing, but it is still kept and reapplied when OnFindObjectsComplete
                        // rebuilds the list.
                        if (m_selectedObjectUuid.Equals(curItem.Tag))
                        {
                            curItem.Selected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get filters
        /// </summary>
        public List<SearchFilter> SearchFilters
        {
            get
            {
                // The caller's live list is returned. Changes take effect at the next Initialise,
                // Refresh or filter change.
                return m_searchFilters;
            }
        }

        public delegate void RebuildStartedEventHandler(EventArgs e);
        public delegate void RebuildCompleteEventHandler(EventArgs e);

        public event RebuildStartedEventHandler OnRebuildStarted;
        public event RebuildCompleteEventHandler OnRebuildComplete;

        /// <summary>
        /// Called when we're done finding objects
        /// </summary>
        private void OnFindObjectsComplete(FinderCompleteEventArgs e)
        {
            // This is a very slow operation, especially with a lot of objects so we need
            // to disable any changes till they're all done
            BrowserListView.BeginUpdate();

            // Removes all items and images
            ClearListView();

            // A null result leaves the view empty and the progress bar as it was.
            m_infoList = m_finder.ObjectInfoList;
            if(m_infoList != null)
            {
                // Update the actual list of items
                ListViewItem[] itemList = new ListViewItem[m_infoList.Count];

                // Create a seperate list for images to batch insert, much faster
                Image[] imageList = new Image[m_infoList.Count];

                for(int itemIndex = 0; itemIndex < m_infoList.Count; itemIndex++)
                {
                    // The image index equals the item index, so items and images must be added in
                    // the same order and count.
                    itemList[itemIndex] = new ListViewItem(m_infoList[itemIndex].Name, itemIndex);
                    itemList[itemIndex].Tag = m_infoList[itemIndex].Uuid;

                    // Restore any selected items
                    if (m_infoList[itemIndex].Uuid.Equals(this.SelectedObjectUuid))
                    {
                        // Selection survives a rebuild because SelectedObjectUuid is held
                        // independently of the items.
                        itemList[itemIndex].Selected = true;
                    }

                    imageList[itemIndex] = m_infoList[itemIndex].Thumbnail;
                }

                // Update both lists - batch blast is faster
                BrowserListView.Items.AddRange(itemList);

                if (BrowserListView.LargeImageList != null)
                {
                    BrowserListView.LargeImageList.Images.AddRange(imageList);
                }

                // Hide progress bar and reset value
                if (BrowserProgressBar != null)
                {
                    // The value is reset after hiding so the next search starts the bar at 0.
                    BrowserProgressBar.Hide();
                    BrowserProgressBar.Value = 0;
                }
            }

            // Ok, we can finally see our changes, only a minor performance improvement.
            BrowserListView.EndUpdate();
        }

        private void OnFindObjectsProgress(FinderProgressChangedEventArgs e)
        {
            m_infoList = m_finder.ObjectInfoList;

            // ProgressPercentage must stay within 0 to 100, the range set in the constructor.
            if (m_infoList != null && BrowserProgressBar != null)
            {
                // Ensure progress bar is visible while we process
                if (BrowserProgressBar != null && !BrowserProgressBar.Visible)
                {
                    BrowserProgressBar.Show();
                }

                // Set progress indicator
                BrowserProgressBar.Value = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Relays the finder's rebuild start as OnRebuildStarted.
        /// </summary>
        private void OnFinderBeginRefresh(FinderRefreshedEventArgs e)
        {
            if (this.OnRebuildStarted != null)
            {
                this.OnRebuildStarted(new EventArgs());
            }
        }

        private void OnFinderRefreshed(FinderRefreshedEventArgs e)
        {
            // Watcher events are re-enabled once the rebuild finishes, and the search is then
            // rerun through Refresh to repopulate the list.
            ObjectFolderWatcher.EnableRaisingEvents = true; 

            if (this.OnRebuildComplete != null)
            {
                this.OnRebuildComplete(new EventArgs());
            }

            this.Refresh();
        }

        private void BrowserListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ListView senderList = sender as ListView;

            // Whats selected?
            if (senderList.SelectedIndices.Count > 0)
            {
                // A progress callback can replace m_infoList while the view still shows the older
                // items, so the index is checked against the current count.
                int selectedIndex = senderList.SelectedIndices[0];
                if (selectedIndex >= 0 && selectedIndex < this.m_infoList.Count)
                {
                    m_selectedObjectUuid = this.m_infoList[selectedIndex].Uuid;
                    return;
                }
            }
            // With no valid selection, the stored Uuid is cleared.
            m_selectedObjectUuid = null;
        }

        /// <summary>
        /// A component filter replaces any previous component or name filter. The base filters
        /// always come first.
        /// </summary>
        private void FilterComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ComboBox senderComboBox = sender as ComboBox;

            // Properly indexed?
            if (senderComboBox.SelectedItem is Home.Object.Search.SearchFilter)
            {
                this.m_finder.SearchFilters.Clear();
                this.m_finder.SearchFilters.AddRange(m_searchFilters);
                
                // Must have a filter when selecting from component list
                this.m_finder.SearchFilters.Add(senderComboBox.SelectedItem as Home.Object.Search.SearchFilter);

                // Mark as dirty and start a search
                m_finder.SetDirty();
                m_finder.FindObjectInfosAsync();
            }
            else if (senderComboBox.SelectedIndex == 0 /*None*/)
            {
                // Entry 0 ("None") searches with the base filters only.
                this.m_finder.SearchFilters.Clear();
                this.m_finder.SearchFilters.AddRange(m_searchFilters);

                // Mark as dirty and start a search
                m_finder.SetDirty();
                m_finder.FindObjectInfosAsync();
            }

            // Have to ensure we show the file discovery is in progress
            if (BrowserProgressBar != null && !BrowserProgressBar.Visible)
            {
                BrowserProgressBar.Show();
            }

        }

        private void FilterComboBox_TextChanged(object sender, System.EventArgs e)
        {
            ComboBox senderComboBox = sender as ComboBox;

            // Apply the text from the combobox as a name filter
            if (senderComboBox.SelectedItem == null || (!(senderComboBox.SelectedItem is Home.Object.Search.SearchFilter) && senderComboBox.SelectedItem.ToString() != "None"))
            {
                this.UpdateNameFilter(sender, e);
            }
        }

        /// <summary>
        /// Dispose override
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.BrowserListView = new System.Windows.Forms.ListView();
            this.ObjectFolderWatcher = new System.IO.FileSystemWatcher();
            ((System.ComponentModel.ISupportInitialize)(this.ObjectFolderWatcher)).BeginInit();
            this.SuspendLayout();
            // 
            // BrowserListView
            // 
            this.BrowserListView.BackColor = System.Drawing.Color.Gainsboro;
            this.BrowserListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BrowserListView.HideSelection = false;
            this.BrowserListView.Location = new System.Drawing.Point(0, 0);
            this.BrowserListView.MultiSelect = false;
            this.BrowserListView.Name = "BrowserListView";
            this.BrowserListView.Size = new System.Drawing.Size(616, 330);
            this.BrowserListView.TabIndex = 6;
            this.BrowserListView.UseCompatibleStateImageBehavior = false;
            // 
            // ObjectFolderWatcher
            // 
            this.ObjectFolderWatcher.EnableRaisingEvents = true;
            this.ObjectFolderWatcher.IncludeSubdirectories = true;
            this.ObjectFolderWatcher.SynchronizingObject = this;
            // 
            // ObjectBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.BrowserListView);
            this.Name = "ObjectBrowser";
            this.Size = new System.Drawing.Size(616, 330);
            ((System.ComponentModel.ISupportInitialize)(this.ObjectFolderWatcher)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
