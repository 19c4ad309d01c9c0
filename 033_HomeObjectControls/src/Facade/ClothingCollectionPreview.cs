/*
 * Builds a slot-by-slot summary of a clothing collection: UpdateUi first makes an empty name list
 * for every slot of every component, then resolves each clothing item bag to its component's slots
 * and adds the item's name to each one, and finally replaces all child controls with one
 * ClothingSlotView per slot.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Home.Core;

namespace Home.Object.Controls.Facade
{
    /// <summary>
    /// What a collection dresses: one row per avatar slot (the slots of HomeIds.xml's components),
    /// naming the items of the collection that fill it; empty slots show greyed.
    /// </summary>
    public class ClothingCollectionPreview : UserControl
    {
        public ClothingCollectionPreview()
        {
            AutoScroll = true;
            Padding = new Padding(5);
        }

        public void UpdateUi(IObjectDef collection)
        {
            Dictionary<string, List<string>> names = new Dictionary<string, List<string>>();
            foreach (string id in HomeIds.GetComponentIds())
            {
                foreach (string slot in HomeIds.GetComponentSlots(id))
                    names[slot] = new List<string>();
            }
            foreach (ObjectBag bag in SafeObjectAccess.GetClothingItemBags(collection))
            {
                Uuid uuid = null;
                try
                {
                    uuid = new Uuid(SafeObjectAccess.SafeGetBagString(bag, "item_id", ""));
                }
                catch (System.FormatException)
                {
                    // A bag whose item_id does not parse as a Uuid is skipped instead of stopping
                    // the whole preview.
                    continue;
                }
                string id = SafeObjectAccess.SafeGetClothingObjectComponentId(uuid);
                string slots = (id == null) ? null : HomeIds.GetComponentSlotsFromId(id);
                string name = SafeObjectAccess.SafeGetLocalisedNameString(ObjectManager.Instance.GetObject(uuid), uuid.ToString());
                // The slot string is space-separated: an item covering two slots shows in both,
                // and an item with no component id or no slots adds nothing, as do slots no
                // component lists.
                foreach (string slot in (slots ?? "").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    if (names.ContainsKey(slot))
                        names[slot].Add(name);
                }
            }

            SuspendLayout();
            Controls.Clear();
            foreach (KeyValuePair<string, List<string>> slot in names)
            {
                ClothingSlotView view = new ClothingSlotView();
                view.SlotId = slot.Key;
                view.SlotDisplayName = HomeIds.GetComponentAltFromId(slot.Key) ?? slot.Key;
                view.ItemName = string.Join(", ", slot.Value.ToArray());
                view.Dock = DockStyle.Top;
                Controls.Add(view);
                // Moving each new row to index 0 makes Top docking, which lays out from the end of
                // the collection, stack the rows in the order the dictionary yields them.
                Controls.SetChildIndex(view, 0);
            }
            ResumeLayout();
        }
    }
}
