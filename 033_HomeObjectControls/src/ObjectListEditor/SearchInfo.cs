/*
 * Holds an object-type filter and a filter string, and provides an internal Clone that copies both
 * values into a new instance.
 */
using System;
using Home.Dcc.Object;

namespace Home.Object.Controls.ObjectListEditor
{
    public class SearchInfo
    {
        private ObjectType _objectTypes;
        public ObjectType ObjectType
        {
            get { return _objectTypes; }
            set { _objectTypes = value; }
        }

        private string _filterString;
        public string FilterString
        {
            get { return _filterString; }
            set { _filterString = value; }
        }

        /// <summary>
        /// Copies both fields into a new object. The string is shared, but strings are immutable.
        /// </summary>
        internal SearchInfo Clone()
        {
            return new SearchInfo() { ObjectType = this.ObjectType, FilterString = this.FilterString };
        }
    }
}
