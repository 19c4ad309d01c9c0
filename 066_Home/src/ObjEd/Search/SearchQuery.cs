using System.Collections.Generic;
using Home.Object.Search;

namespace Home.Object.Database
{
    /// <summary>
    /// The filters of one search from the browser; no filter finds every object.
    /// </summary>
    public class SearchQuery
    {
        private readonly List<SearchFilter> m_filters = new List<SearchFilter>();

        public List<SearchFilter> Filters
        {
            get { return m_filters; }
        }
    }
}
