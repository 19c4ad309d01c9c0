/*
 * Wraps an object search UI in a docked user control. The search controller raises a query, a
 * background worker runs it through the object service, and the completed handler gives the
 * results to the objects view. Selection and double-click events from the view are re-raised as
 * this control's own events, and the selection properties pass straight through to the view. While
 * a search runs, both controller buttons are disabled, and that state also guards against starting
 * a second search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Home.Object;
using Home.Object.Search;
using Home.Object.Search.Controllers;
using Home.Object.Search.Views;

namespace Home.Object.Controls.Browser
{
    // A Control Wrapper around the Object Browser UI.
    // You can either add this control to a form, or use ObjectBrowserControlForm
    public partial class ObjectBrowserControl : UserControl
    {
        private const string ms_searching = "Searching...";

        /// <summary>
        /// Times the query and then the view's Initialise; a new one is created for every search.
        /// </summary>
        private Stopwatch m_watch;

        /// <summary>
        /// Holds the last result list; the same instance is also handed to the view as
        /// ObjectViewList.
        /// </summary>
        private List<ObjectInfo> m_objectViewData = new List<ObjectInfo>();

        public event EventHandler BrowserSelectionChanged;

        public event EventHandler BrowserObjectDoubleClicked;

        public ObjectBrowserControl()
        {
            InitializeComponent();
            // The event wiring needs the designer-created panes, so it must come after
            // InitializeComponent.
            Initalize();
        }

        /// <summary>
        /// This method is public, so calling it again would subscribe the handlers twice and raise
        /// each forwarded event twice.
        /// </summary>
        public void Initalize()
        {
            SearchController.OnSearch += new SearchController.SearchEventHandler( SearchController_OnSearch );
            ObjectBrowserPane.ObjectSelectionChanged += new EventHandler( BrowserPane_ObjectSelectionChanged );
            ObjectBrowserPane.ObjectDoubleClicked += new EventHandler( BrowserPane_ObjectDoubleClicked );
        }

        private void BrowserPane_ObjectDoubleClicked( object sender, EventArgs e )
        {
            // Forwards the view's sender, so subscribers see the pane, not this control, as the
            // sender.
            if ( this.BrowserObjectDoubleClicked != null )
                BrowserObjectDoubleClicked( sender, e );
        }

        void BrowserPane_ObjectSelectionChanged( object sender, EventArgs e )
        {
            if ( BrowserSelectionChanged != null )
                BrowserSelectionChanged( sender, e );
        }

        /// <summary>
        /// Matches on the string form of each item's Uuid and removes only the first match, from
        /// both the view and its backing list; an unknown uuid does nothing.
        /// </summary>
        public void RemoveItem( string uuid )
        {

            ObjectInfo item = null;
            foreach ( ObjectInfo o in ObjectBrowserPane.ObjectViewList )
            {
                if ( o.Uuid.ToString() == uuid )
                {
                    item = o;
                    break;                    
                }
            }
            if ( item != null )
            {
                ObjectBrowserPane.RemoveItem(uuid);
                ObjectBrowserPane.ObjectViewList.Remove(item);
            }
        }

        void SearchController_OnSearch( Database.SearchQuery query )
        {

            // Both buttons are disabled only while a search runs, so a query arriving mid-search
            // is dropped, not queued.
            if ( !SearchController.SearchButton.Enabled || !SearchController.ShowAllButton.Enabled )
                return;

            // The help pane is removed on the first search and nothing here adds it back.
            this.Controls.Remove( HowToSearchPane );

            SearchController.SearchButton.Enabled = false; 
            SearchController.ShowAllButton.Enabled = false;

            SearchController.SearchingAnimation.Visible = true;
            SearchController.SearchButton.Text = ms_searching;

            m_watch = new Stopwatch();
            m_watch.Reset();
            ObjectBrowserPane.ClearList();
            m_watch.Start();

            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += delegate( object sender, DoWorkEventArgs args )
            {
                args.Result = ObjectManager.ObjectService.Find( query );
            };

            // BackgroundWorker raises this on the thread that started it, here the UI thread, so
            // touching controls is allowed.
            worker.RunWorkerCompleted += delegate( object sender, RunWorkerCompletedEventArgs args )
            {
                m_watch.Stop();
                TimeSpan ts = m_watch.Elapsed;

                // A failed search shows no results; the buttons below are re-enabled either way.
                if ( args.Error == null )
                {
                    m_objectViewData = (args.Result as List<ObjectInfo>);
                    ObjectBrowserPane.ObjectViewList = m_objectViewData;
                    // Elapsed time is rounded to whole seconds, so 2.6 s reports 3.
                    SearchController.SetResultsFound( m_objectViewData.Count, Convert.ToInt32( ts.TotalSeconds ) );

                    m_watch.Reset();
                    m_watch.Start();
                    ObjectBrowserPane.Initialise();
                    m_watch.Stop();

                    TimeSpan fs = m_watch.Elapsed;
                }

                SearchController.SearchButton.Enabled = true;
                SearchController.ShowAllButton.Enabled = true;

                SearchController.SearchingAnimation.Visible = false;
                SearchController.SearchButton.Text = "Search";
            };

            // Returns at once; the buttons stay disabled until the completed handler runs.
            worker.RunWorkerAsync( query );
        }

        /// <summary>
        /// The setter assigns only when the value differs: null is compared by reference, anything
        /// else with Equals, so setting the current Uuid again changes nothing.
        /// </summary>
        public Uuid SelectedUuid
        {
            get
            {
                return ObjectBrowserPane.LastSelectedObjectUuid;
            }
            set 
            {
                if ( value == null )
                {
                    if ( value != ObjectBrowserPane.LastSelectedObjectUuid )
                    {
                        ObjectBrowserPane.LastSelectedObjectUuid = value;
                    }
                }
                else if ( !value.Equals( ObjectBrowserPane.LastSelectedObjectUuid ) )
                {
                    ObjectBrowserPane.LastSelectedObjectUuid = value;
                }
            }
        }

        /// <summary>
        /// Uses the same change check, but List Equals is reference equality, so any other list
        /// instance is assigned even with equal contents.
        /// </summary>
        public List<Uuid> SelectedUuids
        {
            get
            {
                return ObjectBrowserPane.SelectedObjectUuids;
            }
            set
            {
                if ( value == null )
                {
                    if ( value != ObjectBrowserPane.SelectedObjectUuids )
                    {
                        ObjectBrowserPane.SelectedObjectUuids = value;
                    }
                }
                else if ( !value.Equals( ObjectBrowserPane.SelectedObjectUuids ) )
                {
                    ObjectBrowserPane.SelectedObjectUuids = value;
                }
            }
        }

        public ListView BrowserList
        {
            get { return ObjectBrowserPane.BrowserList; }
        }

        /// <summary>
        /// Runs the service query synchronously on the caller's thread and passes the fresh infos
        /// to the view.
        /// </summary>
        public void RefreshSelectedItems(List<Uuid> uuids)
        {
            // Get the revised object info
            List<ObjectInfo> objects = ObjectManager.ObjectService.FindByUuids(uuids);
            ObjectBrowserPane.UpdateItemsFromSave(objects.ToArray());
        }

        public void Refresh()
        {
        }

        public void RefreshSync()
        {
        }

        public void Reset()
        {
            ObjectBrowserPane.Initialise();
        }

        public void DisableUpdates()
        {
        }

        public void EnableUpdates()
        {
        }
    }
}
