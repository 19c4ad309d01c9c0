using System.Collections.Generic;
using Home.Dcc.Object.Ids;

namespace Home.Core
{
    /// <summary>
    /// The ids of HomeIds.xml as the object controls (033) call them: the lookups of Ids, and the
    /// id/display-name pairs their lists bind to.
    /// </summary>
    public class HomeIds : Ids
    {
        /// <summary>
        /// Rig id to its alt name.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetRigKvpList()
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            foreach (string id in GetRigIds())
            {
                string alt = HomeIdsDoc.Get().SelectSingleNode("/HomeIds/CharRigs/CharRig[@id='" + id + "']/@alt").Value;
                pairs.Add(new KeyValuePair<string, string>(id, alt));
            }
            return pairs;
        }

        /// <summary>
        /// The clothing menu items: each component id to its alt name.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetClothingMenuItemKvpList()
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            foreach (string id in GetComponentIds())
                pairs.Add(new KeyValuePair<string, string>(id, GetComponentAltFromId(id)));
            return pairs;
        }
    }
}
