using System;

namespace Home.Inventory
{
    /// <summary>
    /// One object in an inventory, named by its uuid; two items with the same uuid are equal.
    /// </summary>
    public class InventoryItem
    {
        private string m_uuid;

        public InventoryItem(string uuid)
        {
            m_uuid = uuid;
        }

        public string UUID
        {
            get { return m_uuid; }
        }

        public override bool Equals(object obj)
        {
            InventoryItem other = obj as InventoryItem;
            return other != null && String.Equals(m_uuid, other.m_uuid, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return m_uuid == null ? 0 : m_uuid.ToLowerInvariant().GetHashCode();
        }
    }
}
