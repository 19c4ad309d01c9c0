/*
 * Looks up headers by UUID in two steps, from the UUID string to an integer ID and from that ID to
 * a header, and deletes an object's records by its UID.
 */
using System.Collections.Generic;
using Home.Object;

namespace Home.ObjectDB
{
    /// <summary>
    /// Header lookups by UUID, and deleting an object's records by its UID.
    /// </summary>
    public partial class HomeObjectDB
    {
        public HomeObjectHeader GetObjectHeaderByUuid(Uuid uuid)
        {
            int id = GetIDForObject(uuid.ToString());
            return GetHeaderForObject(id);
        }

        public List<HomeObjectHeader> FindHeadersById(List<Uuid> ids)
        {
            List<HomeObjectHeader> list = new List<HomeObjectHeader>();
            foreach (Uuid uuid in ids)
            {
                // Each UUID adds one entry, whatever the lookup returns, so the list keeps the
                // input's length and order.
                list.Add(GetObjectHeaderByUuid(uuid));
            }
            return list;
        }

        public void DeleteObject(string objUID)
        {
            DeleteObjectRecords(objUID);
        }
    }
}
