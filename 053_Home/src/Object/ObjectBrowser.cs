using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using log4net;

using Home.ObjectDB;
using Home.Object.Search;

namespace Home.Object
{
	/// <summary>
	/// User control listing ObjectInfo thumbnails from a Finder. The search always applies
	/// m_searchFilters, plus one filter taken from the optional combo box.
	/// </summary>
	public class ObjectBrowser : UserControl
	{
		/// <summary>
		/// Thumbnails are scaled to 64x64 in the list's image list. Image i belongs to list item i.
		/// </summary>
		private const int ms_kThumbnailWidth = 64;
		private const int ms_kThumbnailHeight = 64;

		private Uuid m_selectedObjectUuid = null;

		private IList<ObjectInfo> m_infoList;

		private List<SearchFilter> m_searchFilters;

		private System.Windows.Forms.ComboBox m_filterComboBox;

		private System.Windows.Forms.ProgressBar m_progressBar;

		public delegate void RebuildStartedEventHandler(EventArgs e);

		public event RebuildStartedEventHandler OnRebuildStarted;

		public delegate void RebuildCompleteEventHandler(EventArgs e);

		public event RebuildCompleteEventHandler OnRebuildComplete;

		private Finder m_finder;

		public Finder ObjectFinder
		{
			get { return m_finder; }
		}

		private ILog m_logger = LogManager.GetLogger(ObjectManager.LoggerName);

		public ObjectBrowser()
			: this(new List<SearchFilter>())
		{
		}

		/// <summary>
		/// A null filter list is replaced by an empty one. Without an ObjectManager instance no
		/// Finder is created, so no search runs.
		/// </summary>
		public ObjectBrowser(List<SearchFilter> filters)
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Setup thumbnail image list
			if (BrowserListView.LargeImageList == null)
			{
				// Created only when the designer left none, at 24-bit colour depth.
				BrowserListView.LargeImageList = new ImageList();
				BrowserListView.LargeImageList.ImageSize = new System.Drawing.Size(ms_kThumbnailWidth, ms_kThumbnailHeight);
				BrowserListView.LargeImageList.ColorDepth = ColorDepth.Depth24Bit;
			}

			// Setup progress bar
			if (BrowserProgressBar != null)
			{
				BrowserProgressBar.Minimum = 0;
				BrowserProgressBar.Maximum = 100;
				BrowserProgressBar.Style = ProgressBarStyle.Continuous;
				BrowserProgressBar.Value = 0;
			}

			// Set default view
			BrowserListView.View = View.LargeIcon;

			// Set MultiSelect parameter
			BrowserListView.MultiSelect = false;

			if (ObjectManager.Instance != null)
			{
				if (filters != null)
				{
					m_searchFilters = filters;
				}
				else
				{
					m_searchFilters = new List<SearchFilter>();
				}

				Initialise();
	
				// Initialise has started an asynchronous search. OnFindObjectsComplete hides the
				// bar again when it ends.
				if ((BrowserProgressBar != null) && (!BrowserProgressBar.Visible))
				{
					BrowserProgressBar.Show();
				}
			}

			BrowserListView.SelectedIndexChanged += new EventHandler(BrowserListView_SelectedIndexChanged);

			m_selectedObjectUuid = null;
		}

		public ObjectBrowser(ComboBox filterBox)
			: this(new List<SearchFilter>())
		{
			m_filterComboBox = filterBox;
			InitialiseFilterComboBox();
		}

		/// <summary>
		/// Cancels the old Finder's tasks before replacing it. Unlike Initialise, this rebuilds the
		/// database instead of starting a filtered search.
		/// </summary>
		public void Reset()
		{
			if (m_finder != null)
			{
				m_finder.CancelAllTasks();
			}
			m_finder = null;

			m_finder = Finder.Create(true); // use cache

			if (m_finder != null)
			{
				// Handlers are attached before RebuildDB so events raised by the rebuild reach
				// this control.
				m_finder.FinderComplete += new Finder.FinderCompleteEventHandler(OnFindObjectsComplete);
				m_finder.ProgressChanged += new Finder.ProgressChangedEventHandler(OnFindObjectsProgress);
				m_finder.FinderBeginRefresh += new Finder.FinderBeginRefreshEventHandler(OnFinderBeginRefresh);
				m_finder.FinderRefreshed += new Finder.FinderRefreshedEventHandler(OnFinderRefreshed);
				m_finder.UpdateComplete += new Finder.FinderUpdateCompleteEventHandler(Instance_OnUpdateComplete);

				m_finder.RebuildDB();
			}
		}

		/// <summary>
		/// Replaces any existing Finder, then starts an asynchronous search with the current filter
		/// set. Results arrive in OnFindObjectsComplete.
		/// </summary>
		public void Initialise()
		{
			// build the initial list
			m_logger.Debug("ObjEd: Initialise ObjectBrowser");

			if (m_finder != null)
			{
				m_finder.CancelAllTasks();
			}
			m_finder = null;
			m_finder = Finder.Create(true); // use cache

			if (m_finder != null)
			{
				m_finder.FinderComplete += new Finder.FinderCompleteEventHandler(OnFindObjectsComplete);
				m_finder.ProgressChanged += new Finder.ProgressChangedEventHandler(OnFindObjectsProgress);
				m_finder.FinderBeginRefresh += new Finder.FinderBeginRefreshEventHandler(OnFinderBeginRefresh);
				m_finder.FinderRefreshed += new Finder.FinderRefreshedEventHandler(OnFinderRefreshed);
				m_finder.UpdateComplete += new Finder.FinderUpdateCompleteEventHandler(Instance_OnUpdateComplete);

				// Now the Finder is responsible for filter the objects in the ObjectManager,
				// rather than the other way round, so therefore we need to reapply the
				// filter set here each time or we won't get any results back!
				m_finder.SearchFilters.AddRange(m_searchFilters);

				// A selected metadata filter is used as is. Otherwise the typed text becomes a
				// name filter, unless the text is "None".
				if (FilterComboBox != null)
				{
					// (if specified) apply the filter and combo box selections
					if (FilterComboBox.SelectedItem is SearchFilter)
					{
						// filter
						m_finder.SearchFilters.Add(FilterComboBox.SelectedItem as SearchFilter);
					}
					else if (FilterComboBox.Text != ApplicationLocalisation.Instance.GetPhrase("None"))
					{
						// only apply a name filter if "None" hasn't been specified in the combo box
						m_finder.SearchFilters.Add(new NameFilter(FilterComboBox.Text));
					}
				}

				// Marks the cached result stale so the next find builds a new list.
				m_finder.SetDirty();

				m_finder.FindObjectInfosAsync();
			}
		}

		private void Instance_OnUpdateComplete(object sender, HomeObjectDBUpdateEventArgs args)
		{
			Refresh();
		}

		public void Refresh()
		{
			if (ObjectManager.Instance != null)
			{
				// try to do a targeted update of the ObjectInfo entry
				// update the list filter, refresh the list view, and tell the object manager to update
				m_logger.Debug("ObjEd: Refresh ObjectBrowser");

				// Clear the filters
				m_finder.SearchFilters.Clear();
				// Now the Finder is responsible for filter the objects in the ObjectManager,
				// rather than the other way round, so therefore we need to reapply the
				// filter set here each time or we won't get any results back!
				m_finder.SearchFilters.AddRange(m_searchFilters);

				if (FilterComboBox != null)
				{
					// (if specified) apply the filter and combo box selections
					if (FilterComboBox.SelectedItem is SearchFilter)
					{
						// filter
						m_finder.SearchFilters.Add(FilterComboBox.SelectedItem as SearchFilter);
					}
					else if (FilterComboBox.Text != ApplicationLocalisation.Instance.GetPhrase("None"))
					{
						// only apply a name filter if "None" hasn't been specified in the combo box
						m_finder.SearchFilters.Add(new NameFilter(FilterComboBox.Text));
					}
				}

				m_finder.SetDirty();

				m_finder.FindObjectInfosAsync();

				if ((BrowserProgressBar != null) && (!BrowserProgressBar.Visible))
				{
					BrowserProgressBar.Show();
				}
			}
		}

		/// <summary>
		/// Blocking variant. The finder's filters are rebuilt from scratch and the list is filled
		/// on this thread.
		/// </summary>
		public void RefreshSync()
		{
			if (ObjectManager.Instance != null)
			{
				m_logger.Debug("ObjEd: RefreshSync ObjectBrowser");
				// Clear the filters
				m_finder.SearchFilters.Clear();
				// Now the Finder is responsible for filter the objects in the ObjectManager,
				// rather than the other way round, so therefore we need to reapply the
				// filter set here each time or we won't get any results back!
				m_finder.SearchFilters.AddRange(m_searchFilters);

				if (FilterComboBox != null)
				{
					// (if specified) apply the filter and combo box selections
					if (FilterComboBox.SelectedItem is SearchFilter)
					{
						// filter
						m_finder.SearchFilters.Add(FilterComboBox.SelectedItem as SearchFilter);
					}
					else if (FilterComboBox.Text != ApplicationLocalisation.Instance.GetPhrase("None"))
					{
						// only apply a name filter if "None" hasn't been specified in the combo box
						m_finder.SearchFilters.Add(new NameFilter(FilterComboBox.Text));
					}
				}

				// Dirty status to ensure new list is built
				m_finder.SetDirty();

				m_finder.FindObjectInfos();

				// Called directly because the synchronous find raises no completion event here.
				// The handler never reads its argument, so null is accepted.
				OnFindObjectsComplete(null);
			}
		}

        public void CheckForUpdates()
        {
            HomeObjectDBManager.Instance.CheckForUpdates();
			this.RefreshSync();
        }

		public void DisableUpdates()
		{
            HomeObjectDBManager.Instance.DisableRealtimeUpdates();
		}

		public void EnableUpdates()
		{
		}
		
		/// <summary>
		/// Item 0 is the localised "None" entry. The selection handler treats index 0 as "no extra
		/// filter". Each metadata entry of every component gets its own MetadataSearchFilter item.
		/// </summary>
		private void InitialiseFilterComboBox()
		{
			// Populate a combo box with all of the attribute filtering options available
			if (FilterComboBox != null && ObjectManager.Instance != null)
			{
				FilterComboBox.Items.Add(ApplicationLocalisation.Instance.GetPhrase("None"));

				foreach (string componentName in ObjectManager.Instance.AvailableComponents)
				{
					ComponentDefinition definition = ObjectManager.Instance.GetComponentDefinition(componentName);
					ObjectAnnotations annotations = new ObjectAnnotations(definition.ComplexType);
					foreach (string metadata in annotations.Metadata)
					{
						FilterComboBox.Items.Add(new MetadataSearchFilter(metadata));
					}
				}

				// Set selected index to default
				FilterComboBox.SelectedIndex = 0;

				// Setup events
				FilterComboBox.TextChanged += new EventHandler(FilterComboBox_TextChanged);
				FilterComboBox.SelectedIndexChanged += new EventHandler(FilterComboBox_SelectedIndexChanged);
			}
		}

		/// <summary>
		/// The image list is cleared along with the items so image indexes restart at 0 and line up
		/// with the indexes assigned in OnFindObjectsComplete.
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

		/// <summary>
		/// Runs only for typed text, not for a metadata filter or the "None" entry. The typed name
		/// replaces any earlier name filter.
		/// </summary>
		private void UpdateNameFilter(object sender, EventArgs e)
		{
			if (FilterComboBox != null)
			{
				if ((FilterComboBox.SelectedItem == null) || ((!(FilterComboBox.SelectedItem is SearchFilter)) && (FilterComboBox.SelectedItem.ToString() != ApplicationLocalisation.Instance.GetPhrase("None"))))
				{
					m_finder.SearchFilters.Clear();
					// Now the Finder is responsible for filter the objects in the ObjectManager,
					// rather than the other way round, so therefore we need to reapply the
					// filter set here each time or we won't get any results back!
					m_finder.SearchFilters.AddRange(m_searchFilters);

					// only apply a name filter if "None" hasn't been specified in the combo box
					m_finder.SearchFilters.Add(new NameFilter(FilterComboBox.Text));

					m_finder.SetDirty();

					m_finder.FindObjectInfosAsync();

					if ((BrowserProgressBar != null) && (!BrowserProgressBar.Visible))
					{
						BrowserProgressBar.Show();
					}
				}
			}
		}

		public ListView BrowserList
		{
			get { return BrowserListView; }
		}

		public ComboBox FilterComboBox
		{
			get { return m_filterComboBox; }
			set { m_filterComboBox = value; InitialiseFilterComboBox(); }
		}

		public ProgressBar BrowserProgressBar
		{
			get { return m_progressBar; }
			set { m_progressBar = value; }
		}

		public Uuid SelectedObjectUuid
		{
			get { return m_selectedObjectUuid; }
			// Clearing the selection raises SelectedIndexChanged, which sets m_selectedObjectUuid
			// to null. The value is therefore stored only after clearing. If no item's Tag
			// matches, the Uuid is kept although nothing is shown selected.
			set
			{
				// clear any current selections in the listview
				BrowserListView.SelectedItems.Clear();
				BrowserListView.SelectedIndices.Clear();	
		
				// store the selected Uuid
				m_selectedObjectUuid = value;

				// select the corresponding item in the listview
				if (m_selectedObjectUuid != null)
				{
					foreach (ListViewItem item in BrowserListView.Items)
					{
						if (m_selectedObjectUuid.Equals(item.Tag))
						{
							item.Selected = true;
						}
					}
				}
			}
		}

		public List<SearchFilter> SearchFilters
		{
			get { return m_searchFilters; }
		}

		/// <summary>
		/// Rebuilds the whole list from the Finder's current result. BeginUpdate/EndUpdate keep the
		/// list from redrawing per item. The argument may be null.
		/// </summary>
		private void OnFindObjectsComplete(FinderCompleteEventArgs e)
		{
			BrowserListView.BeginUpdate();

			// clear the lisview
			ClearListView();

			// retrieve the list
			m_infoList = m_finder.ObjectInfoList;

			if (m_infoList != null)
			{
				// Items and images are built in list order and added in one call each. For
				// example, 3 infos give items 0..2 using images 0..2.
				ListViewItem[] items = new ListViewItem[m_infoList.Count];
				System.Drawing.Image[] images = new System.Drawing.Image[m_infoList.Count];
				{
					for (int i = 0; i < m_infoList.Count; ++i)
					{
						m_infoList[i].ThumbnailIndex = i;
						
						items[i] = new ListViewItem(m_infoList[i].Name, i);
						items[i].Tag = m_infoList[i].Uuid;

						// check against our last current selection
						// will only work for ObjectID
						if (m_infoList[i].Uuid.Equals(SelectedObjectUuid))
						{
							items[i].Selected = true;
						}

						images[i] = m_infoList[i].Thumbnail;
					}
				}

				BrowserListView.Items.AddRange(items);
				if (BrowserListView.LargeImageList != null)
				{
					BrowserListView.LargeImageList.Images.AddRange(images);
				}

				// The bar is hidden and reset only when a list was returned.
				if (BrowserProgressBar != null)
				{
					BrowserProgressBar.Hide();
					BrowserProgressBar.Value = 0;
				}
			}

			BrowserListView.EndUpdate();
		}

		private void OnFindObjectsProgress(FinderProgressChangedEventArgs e)
		{
			m_infoList = m_finder.ObjectInfoList;
			if (m_infoList != null)
			{
				if (BrowserProgressBar != null)
				{
					if (BrowserProgressBar != null && !BrowserProgressBar.Visible)
					{
						BrowserProgressBar.Show();
					}
					// ProgressBar.Value throws if outside Minimum..Maximum, which is 0..100 as set
					// in the constructor.
					BrowserProgressBar.Value = e.ProgressPercentage;
				}
			}
		}

		/// <summary>
		/// Forwards the Finder's rebuild start to subscribers. The null check skips the call when
		/// nobody listens.
		/// </summary>
		private void OnFinderBeginRefresh(FinderRefreshedEventArgs e)
		{
			if (OnRebuildStarted != null)
			{
				OnRebuildStarted(new EventArgs());
			}
		}

		/// <summary>
		/// Turns file watching back on, notifies subscribers, then runs the filtered search again
		/// so the list shows the rebuilt data.
		/// </summary>
		private void OnFinderRefreshed(FinderRefreshedEventArgs e)
		{
			// re-enable file system watcher
			ObjectFolderWatcher.EnableRaisingEvents = true;

			if (OnRebuildComplete != null)
			{
				OnRebuildComplete(new EventArgs());
			}

			// refresh browser
			Refresh();
		}
		
		/// <summary>
		/// The selected index is used directly as an index into m_infoList, because items were
		/// added in list order. With MultiSelect off, only the first index matters. No selection,
		/// or an out-of-range index, gives null.
		/// </summary>
		private void BrowserListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// get the selected item
			ListView objectSelector = sender as ListView;

			// if an item is selected, retrieve the ObjectID and store with the current control
			if ((m_infoList != null) && (objectSelector.SelectedIndices.Count > 0))
			{
				int selIndex = objectSelector.SelectedIndices[0];
				if ((selIndex >= 0) && (selIndex < m_infoList.Count))
				{
					m_selectedObjectUuid = m_infoList[selIndex].Uuid;
				}
				else
				{
					m_selectedObjectUuid = null;
				}
			}
			else
			{
				m_selectedObjectUuid = null;
			}
		}

		/// <summary>
		/// A metadata filter replaces the previous combo filter. Index 0 ("None") leaves only
		/// m_searchFilters. Typed text is handled by FilterComboBox_TextChanged.
		/// </summary>
		private void FilterComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox comboBoxSelector = sender as ComboBox;
			if (comboBoxSelector.SelectedItem is SearchFilter)
			{
				m_finder.SearchFilters.Clear();
				// Now the Finder is responsible for filter the objects in the ObjectManager,
				// rather than the other way round, so therefore we need to reapply the
				// filter set here each time or we won't get any results back!
				m_finder.SearchFilters.AddRange(m_searchFilters);
				m_finder.SearchFilters.Add(comboBoxSelector.SelectedItem as SearchFilter);
				m_finder.SetDirty();
				m_finder.FindObjectInfosAsync();
			}
			else if (comboBoxSelector.SelectedIndex == 0)
			{
				m_finder.SearchFilters.Clear();
				// Now the Finder is responsible for filter the objects in the ObjectManager,
				// rather than the other way round, so therefore we need to reapply the
				// filter set here each time or we won't get any results back!
				m_finder.SearchFilters.AddRange(m_searchFilters);
				m_finder.SetDirty();
				m_finder.FindObjectInfosAsync();
			}

			if ((BrowserProgressBar != null) && (!BrowserProgressBar.Visible))
			{
				BrowserProgressBar.Show();
			}
		}

		/// <summary>
		/// Sends typed text to the name filter unless the selection is a metadata filter or "None".
		/// </summary>
		private void FilterComboBox_TextChanged(object sender, EventArgs e)
		{
			ComboBox comboBoxSelector = sender as ComboBox;
			if ((comboBoxSelector.SelectedItem == null) || ((!(comboBoxSelector.SelectedItem is SearchFilter)) && (comboBoxSelector.SelectedItem.ToString() != ApplicationLocalisation.Instance.GetPhrase("None"))))
			{
				UpdateNameFilter(sender, e);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView BrowserListView;
		private System.IO.FileSystemWatcher ObjectFolderWatcher;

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

		public ListView GetListView
		{
			get { return this.BrowserListView; }
		}
	}
}
