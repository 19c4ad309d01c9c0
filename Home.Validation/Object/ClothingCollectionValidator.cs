using System;
using System.Collections.Generic;
using System.Linq;
using Home.Core;
using Home.Object;

namespace Home.Validation.Object
{
    /// <summary>
    /// The rules of a clothing collection (a character component collection): the clothing menus
    /// it appears in (its "clothing" metadata: component ids of HomeIds.xml), its rig (its "rigs"
    /// metadata), and its items, each a clothing object that fills the avatar slots of its
    /// component id and is made for the collection's rig.
    /// </summary>
    public class ClothingCollectionValidator
    {
        /// <summary>
        /// Inclusive: an item counts when it fills any of the slots. Exclusive: when it fills
        /// nothing but those slots.
        /// </summary>
        public enum SlotSpec { Inclusive, Exclusive }

        private class Item
        {
            public string Id;
            public Uuid Uuid;
            public IObjectDef Object;
            public string ComponentId;
            public string[] Slots = new string[0];
        }

        private IObjectDef m_objectDef;
        private readonly List<Item> m_items = new List<Item>();

        /// <summary>
        /// Reads the collection's items; an item that cannot be read is reported to messages (if
        /// not null) and fills no slot.
        /// </summary>
        public void Init(IObjectDef objectDef, List<string> messages)
        {
            m_objectDef = objectDef;
            m_items.Clear();
            foreach (ObjectBag bag in SafeObjectAccess.GetClothingItemBags(objectDef))
            {
                Item item = ReadItem(SafeObjectAccess.SafeGetBagString(bag, "item_id", ""));
                if (item.Object == null && messages != null)
                    messages.Add(string.Format("The item '{0}' is not an object.", item.Id));
                m_items.Add(item);
            }
        }

        private static Item ReadItem(string id)
        {
            Item item = new Item { Id = id };
            try
            {
                item.Uuid = new Uuid(id);
            }
            catch (FormatException)
            {
                return item;
            }
            item.Object = ObjectManager.Instance.GetObject(item.Uuid);
            item.ComponentId = SafeObjectAccess.SafeGetClothingObjectComponentId(item.Uuid);
            string slots = item.ComponentId == null ? null : HomeIds.GetComponentSlotsFromId(item.ComponentId);
            if (slots != null)
                item.Slots = slots.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return item;
        }

        public int GetNumItemsInSlots(string slots, SlotSpec spec)
        {
            List<string> wanted = new List<string>(slots.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            return m_items.Count(item => item.Slots.Length > 0 && (spec == SlotSpec.Inclusive
                ? item.Slots.Any(wanted.Contains)
                : item.Slots.All(wanted.Contains)));
        }

        /// <summary>Every avatar slot that an item of the collection fills, once each.</summary>
        public List<string> GetAvatarSlots()
        {
            return m_items.SelectMany(item => item.Slots).Distinct().ToList();
        }

        /// <summary>The menus: at least one, each a component id that an item of the collection fits.</summary>
        public static List<string> ValidateClothingMenu(IObjectDef objectDef)
        {
            List<string> messages = new List<string>();
            string[] menus = SafeObjectAccess.SafeGetMetaDataString(objectDef, "clothing", "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (menus.Length == 0)
                messages.Add("The collection appears in no clothing menu.");

            ClothingCollectionValidator validator = new ClothingCollectionValidator();
            validator.Init(objectDef, null);
            foreach (string menu in menus)
            {
                string slots = HomeIds.GetComponentSlotsFromId(menu);
                if (slots == null)
                    messages.Add(string.Format("'{0}' is not a clothing menu.", menu));
                else if (validator.GetNumItemsInSlots(slots, SlotSpec.Inclusive) == 0)
                    messages.Add(string.Format("No item of the collection belongs in the menu '{0}'.", menu));
            }
            return messages;
        }

        /// <summary>The collection as a whole: it holds items, each once, and its rig is known.</summary>
        public List<string> ValidateGeneral(IObjectDef objectDef)
        {
            if (m_objectDef != objectDef)
                Init(objectDef, null);
            List<string> messages = new List<string>();
            if (m_items.Count == 0)
                messages.Add("The collection holds no clothing items.");

            string rig = SafeObjectAccess.SafeGetMetaDataString(objectDef, "rigs", "");
            if (!HomeIds.IsRigId(rig))
                messages.Add(string.Format("The collection's rig '{0}' is not a known rig.", rig));

            foreach (IGrouping<string, Item> twice in m_items.GroupBy(item => item.Id.ToLower()).Where(g => g.Count() > 1))
                messages.Add(string.Format("The item '{0}' is in the collection more than once.", twice.First().Id));
            return messages;
        }

        /// <summary>
        /// The menus and the collection as a whole, and each item too when validateItems is set.
        /// </summary>
        public List<string> Validate(IObjectDef objectDef, bool validateItems)
        {
            List<string> messages = ValidateClothingMenu(objectDef);
            Init(objectDef, messages);
            messages.AddRange(ValidateGeneral(objectDef));
            if (validateItems)
            {
                foreach (Item item in m_items.Where(i => i.Uuid != null))
                {
                    List<string> itemMessages;
                    ValidateClothingItem(item.Uuid, out itemMessages);
                    messages.AddRange(itemMessages);
                }
            }
            return messages;
        }

        /// <summary>
        /// One item of the collection (after Init or Validate): true when it is a clothing object of
        /// a known component id made for the collection's rig.
        /// </summary>
        public bool ValidateClothingItem(Uuid uuid, out List<string> messages)
        {
            messages = new List<string>();
            if (uuid == null)
            {
                messages.Add("The item has no valid uuid.");
                return false;
            }
            Item item = ReadItem(uuid.ToString());
            if (item.Object == null)
                messages.Add(string.Format("The item '{0}' is not an object.", uuid));
            else if (item.ComponentId == null)
                messages.Add(string.Format("The item '{0}' is not clothing.", uuid));
            else if (item.Slots.Length == 0)
                messages.Add(string.Format("The item '{0}' has the unknown clothing type '{1}'.", uuid, item.ComponentId));

            Uuid itemRig = SafeObjectAccess.SafeGetClothingObjectRigUuid(uuid);
            string rigs = SafeObjectAccess.SafeGetMetaDataString(m_objectDef, "rigs", "").ToLower();
            if (item.Object != null && (itemRig == null || !rigs.Contains(itemRig.ToString().ToLower())))
                messages.Add(string.Format("The item '{0}' is made for the rig '{1}', not for the collection's rig.", uuid, itemRig));
            return messages.Count == 0;
        }

        /// <summary>The item groups (links) of a collection: each group's name and its items.</summary>
        public static Dictionary<string, List<Uuid>> GetItemGroupsInfo(Uuid uuid)
        {
            Dictionary<string, List<Uuid>> groups = new Dictionary<string, List<Uuid>>();
            foreach (ObjectBag bag in SafeObjectAccess.GetClothingItemBags(ObjectManager.Instance.GetObject(uuid)))
            {
                string group = SafeObjectAccess.SafeGetBagString(bag, "item_group", "");
                Uuid item = ReadItem(SafeObjectAccess.SafeGetBagString(bag, "item_id", "")).Uuid;
                if (group.Length == 0)
                    continue;
                if (!groups.ContainsKey(group))
                    groups[group] = new List<Uuid>();
                if (item != null)
                    groups[group].Add(item);
            }
            return groups;
        }
    }
}
