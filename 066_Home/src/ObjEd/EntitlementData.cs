/*
 * Keeps per-territory entitlement and category ids, with lookup by territory and XML mapping. The
 * plain list properties are excluded from XML, so reads and writes go through the NonEmpty
 * properties, which leave out ids whose Value is null or empty when writing.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Home.Object
{
    public class EntitlementData
    {
        private List<TerritoryId> m_categoryIds;
        private List<TerritoryId> m_entitlementIds;

        /// <summary>
        /// Both lists start empty, so the lookups and the NonEmpty getters can enumerate them
        /// straight after construction.
        /// </summary>
        public EntitlementData()
        {
            m_entitlementIds = new List<TerritoryId>();
            m_categoryIds = new List<TerritoryId>();
        }

        /// <summary>
        /// Returns the first id whose Territory equals the argument by ordinal string equality, or
        /// null when none matches or the list is empty; a later id with the same territory is never
        /// returned.
        /// </summary>
        public TerritoryId GetEntitlementId(string territory)
        {
            foreach (TerritoryId id in EntitlementIds)
            {
                if (id.Territory == territory)
                {
                    return id;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as GetEntitlementId, over CategoryIds.
        /// </summary>
        public TerritoryId GetCategoryId(string territory)
        {
            foreach (TerritoryId id in CategoryIds)
            {
                if (id.Territory == territory)
                {
                    return id;
                }
            }

            return null;
        }

        /// <summary>
        /// Excluded from XML; the serialized form goes through NonEmptyEntitlementIds instead.
        /// </summary>
        [XmlIgnore()]
        public List<TerritoryId> EntitlementIds
        {
            get { return m_entitlementIds; }
            set { m_entitlementIds = value; }
        }

        /// <summary>
        /// When every id has a value the live EntitlementIds list is returned, so items added to it
        /// (as on load) are kept; otherwise a filtered copy is built.
        /// Ids with a null or empty Value are dropped from the XML.
        /// </summary>
        [XmlElement("entitlement_id")]
        public List<TerritoryId> NonEmptyEntitlementIds
        {
            get 
            {
                List<TerritoryId> list = new List<TerritoryId>();
                foreach (TerritoryId id in this.EntitlementIds)
                {
                    if (id.Value != null && id.Value != "")
                    {
                        list.Add(id);
                    }
                }

                return list.Count == this.EntitlementIds.Count ? this.EntitlementIds : list; 
            }
            set { m_entitlementIds = value; }
        }

        [XmlIgnore()]
        public List<TerritoryId> CategoryIds
        {
            get { return m_categoryIds; }
            set { m_categoryIds = value; }
        }

        /// <summary>
        /// Written as category_id elements and filtered like NonEmptyEntitlementIds; for example,
        /// three ids with one empty Value serialize as two elements.
        /// </summary>
        [XmlElement("category_id")]
        public List<TerritoryId> NonEmptyCategoryIds
        {
            get 
            {
                List<TerritoryId> list = new List<TerritoryId>();
                foreach (TerritoryId id in this.CategoryIds)
                {
                    if (id.Value != null && id.Value != "")
                    {
                        list.Add(id);
                    }
                }

                return list.Count == this.CategoryIds.Count ? this.CategoryIds : list; 
            }
            set { m_categoryIds = value; }
        }
    }
}
