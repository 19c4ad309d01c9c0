/*
 * Holds the filters that narrow an object search; each carries one string value, and its subclass
 * type alone decides the query, since Finder tests the type with "is" and sends Value to a
 * category, name-like or resource-path-like lookup.
 */
using System;
using System.Windows.Forms;
using Home.ObjectDB;

namespace Home.Object.Search
{
    #region Filters

    /// <summary>
    /// Base class for all types of search filters.
    /// </summary>
    public class SearchFilter
    {        
        public SearchFilter( string filter, object filterTypes )
        {
            m_value = filter;
        }

        /// <summary>
        /// Settable after construction; Finder reads it again whenever it rebuilds its result list.
        /// </summary>
        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        private string m_value;
    }

    /// <summary>
    /// The subclasses add no state, so only their type changes the search.
    /// </summary>
    public class MetadataSearchFilter : SearchFilter
    {
        public MetadataSearchFilter( string value, object filterTypes )
            : base( value, filterTypes )
        {
        }
    }

    public class NameFilter : SearchFilter
    {
        public NameFilter( string value, object filterTypes )
            : base( value, filterTypes )
        {
        }
    }
    
    public class ResourceFilter : SearchFilter
    {
        public ResourceFilter( string value, object filterTypes )
            : base( value, filterTypes )
        {
        }
    }

    #endregion    
}
