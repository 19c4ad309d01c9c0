using System;
using System.ComponentModel;
using Pridaren.Core;

using Home.SCM;

namespace Home.Object.Search
{
    /// <summary>
    /// Event arguments supplied by the Finder_FinderComplete event.
    /// </summary>
    public class FinderCompleteEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the FinderCompleteEventArgs class.
        /// </summary>
        /// <param name="e">An exception.</param>
        /// <param name="cancelled">A cancelled flag.</param>
        /// <param name="asyncOp">An asynchronous operation.</param>
        public FinderCompleteEventArgs( Exception e, bool cancelled, AsyncOperation asyncOp )
            : base( e, cancelled, asyncOp.UserSuppliedState )
        {
        }
    }

    /// <summary>
    /// Event arguments regarding status of current find objects operation supplied by the Finder_ProgressChanged event.
    /// </summary>
    public class FinderProgressChangedEventArgs : ProgressChangedEventArgs
    {
        private ObjectInfo[] m_searchResults;

        /// <summary>
        /// Initializes a new instance of the FinderProgressChangedEventArgs class.
        /// </summary>
        /// <param name="searchResults">Search results.</param>
        /// <param name="percentage">Percentage complete.</param>
        /// <param name="asyncOp">An asynchronous operation..</param>
        public FinderProgressChangedEventArgs( ObjectInfo[] searchResults, int percentage, AsyncOperation asyncOp ) 
            : base( percentage, asyncOp.UserSuppliedState )
        {
            m_searchResults = searchResults;
        }

        /// <summary>
        /// Gets an array of ObjectInfo; e.g. following a search.
        /// </summary>
        public ObjectInfo[] SearchResults
        {
            get
            {
                return m_searchResults;
            }
        }        
    }

    /// <summary>
    /// Event arguments regarding results of an Finder operation supplied by the Finder_FinderRefreshed event.
    /// </summary>
    public class FinderRefreshedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the FinderRefreshedEventArgs class..
        /// </summary>
        public FinderRefreshedEventArgs()
        {
        }
    }
}
