using System;
using System.Collections.Generic;

namespace Home.Object
{
    /// <summary>
    /// The clothing members: a clothing collection keeps its items as "item" bags (item_id, the
    /// item's uuid; item_group, an optional link name) in the "items" list of its
    /// "clothing_collection" component. A clothing object's component id (its avatar slot kind,
    /// e.g. "Hands") is the clothing component's type, else its "clothing" metadata; its rig is the
    /// uuid in its "rigs" metadata.
    /// </summary>
    public static partial class SafeObjectAccess
    {
        public static string SafeGetMetaDataString(IObjectDef objectDef, string name, string defaultValue)
        {
            return SafeGetMetaDataString(objectDef == null ? null : objectDef.Metadata, name, defaultValue);
        }

        public static void SafeSetMetaDataString(IObjectDef objectDef, string name, string value)
        {
            SafeSetMetaDataString(objectDef == null ? null : objectDef.Metadata, name, value);
        }

        public static List<ObjectBag> GetClothingItemBags(IObjectDef objectDef)
        {
            List<ObjectBag> bags = new List<ObjectBag>();
            ObjectComponent collection = (objectDef == null) ? null : objectDef.GetComponent("clothing_collection");
            ObjectList items = (collection == null) ? null : collection.GetData("items") as ObjectList;
            if (items != null)
            {
                foreach (object item in items)
                {
                    if (item is ObjectBag)
                        bags.Add((ObjectBag)item);
                }
            }
            return bags;
        }

        /// <summary>Adds an item bag for the uuid, making the collection component when absent.</summary>
        public static ObjectBag AddClothingItemBag(IObjectDef objectDef, Uuid uuid)
        {
            ObjectList items = (ObjectList)ForceGetComponent(objectDef, "clothing_collection").GetData("items");
            ObjectBag bag = objectDef.AddObjectBag("item", items);
            bag["item_id"] = uuid.ToString();
            return bag;
        }

        /// <summary>The clothing object's component id, or null when it is no clothing object.</summary>
        public static string SafeGetClothingObjectComponentId(Uuid uuid)
        {
            IObjectDef item = SafeGetObject(uuid);
            string id = SafeGetComponentString(item == null ? null : item.GetComponent("clothing"), "type", null);
            return string.IsNullOrEmpty(id) ? SafeGetMetaDataString(item, "clothing", null) : id;
        }

        /// <summary>The uuid of the clothing object's (first) rig, or null.</summary>
        public static Uuid SafeGetClothingObjectRigUuid(Uuid uuid)
        {
            string rigs = SafeGetMetaDataString(SafeGetObject(uuid), "rigs", "");
            string[] ids = rigs.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                return ids.Length == 0 ? null : new Uuid(ids[0]);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>The English name of the clothing object's rig object.</summary>
        public static string SafeGetClothingObjectRigName(Uuid uuid, string defaultValue)
        {
            return SafeGetLocalisedNameString(SafeGetObject(SafeGetClothingObjectRigUuid(uuid)), defaultValue);
        }

        private static IObjectDef SafeGetObject(Uuid uuid)
        {
            return (uuid == null || ObjectManager.Instance == null) ? null : ObjectManager.Instance.GetObject(uuid);
        }
    }
}
