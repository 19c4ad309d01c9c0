/*
 * Gives the browser two ways to get object infos: Find runs a query's filters through the Finder's
 * shared search state, and FindByUuids asks the object manager for each object directly.
 */
using System.Collections.Generic;
using Home.Object.Database;

namespace Home.Object.Search
{
    // The Finder is the object service that the browser searches through.
    public partial class Finder
    {
        public List<ObjectInfo> Find(SearchQuery query)
        {
            SearchFilters = query.Filters;
            SetDirty();
            FindObjectInfos();
            return ObjectInfoList;
        }

        public List<ObjectInfo> FindByUuids(List<Uuid> uuids)
        {
            List<ObjectInfo> infos = new List<ObjectInfo>();
            foreach (Uuid uuid in uuids)
            {
                IObjectDef o = ObjectManager.Instance.GetObject(uuid);
                // UUIDs with no object are skipped, so the result can be shorter than the input
                // and positions need not line up.
                if (o != null)
                {
                    infos.Add(new ObjectInfo(o, null));
                }
            }
            return infos;
        }
    }
}
