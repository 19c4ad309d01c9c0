/*
 * Tests EditManager, which keeps an edit type per object uuid, shows per-type counts with
 * GetSummary, and acts on the marks in CommitAll. Objects are created and written through
 * ObjectManager first, so they exist in the repository. The tests then check the counts and
 * whether the objects still exist.
 */
using System.Collections.Generic;
using System.IO;
using Home.Object;
using Home.Object.Controls.ObjectListEditor;
using NUnit.Framework;

namespace Home.Tests.ObjectControls
{
    public class EditManagerTests
    {
        /// <summary>
        /// Creates and writes an object, so it exists in the repository before the manager sees it.
        /// </summary>
        private static Uuid Stored()
        {
            IObjectDef objectDef = ObjectManager.Instance.CreateObject();
            objectDef.Write();
            return objectDef.Uuid;
        }

        [Test]
        public void LoadedObjectIsMarkedEditedDeletedAndReverted()
        {
            EditManager manager = new EditManager();
            Uuid uuid = Stored();
            manager.Load(new List<Uuid> { uuid });
            // Load puts each listed uuid under EditType.None.
            Assert.That(manager.GetSummary()[EditType.None], Is.EqualTo(1));

            manager.SetExportType(uuid, EditType.Edit);
            // Marking Edit twice still counts the object once.
            manager.SetExportType(uuid, EditType.Edit);
            Assert.That(manager.GetSummary()[EditType.Edit], Is.EqualTo(1));
            manager.SetExportType(uuid, EditType.Delete);
            Assert.That(manager.GetSummary().ContainsKey(EditType.Delete));
            manager.SetExportType(uuid, EditType.Revert);
            // Revert after Delete returns the object to None. Because nothing was committed, the
            // object still exists.
            Assert.That(manager.GetSummary()[EditType.None], Is.EqualTo(1));
            Assert.That(ObjectManager.Instance.DoesObjectExist(uuid));
        }

        [Test]
        public void NewObjectLeavesOnDeleteOrRevertAndRevertDeletesIt()
        {
            EditManager manager = new EditManager();
            Uuid kept = Stored(), reverted = Stored();
            // SetExportType accepts uuids that were never loaded, and marking New twice counts
            // once.
            manager.SetExportType(kept, EditType.New);
            manager.SetExportType(kept, EditType.New);
            manager.SetExportType(reverted, EditType.New);
            Assert.That(manager.GetSummary()[EditType.New], Is.EqualTo(2));

            // A New object marked Delete leaves the manager but stays in the repository. A New
            // object marked Revert leaves and is deleted from it.
            manager.SetExportType(kept, EditType.Delete);
            manager.SetExportType(reverted, EditType.Revert);
            Assert.That(manager.GetUuids(), Is.Empty);
            Assert.That(ObjectManager.Instance.DoesObjectExist(kept));
            Assert.That(ObjectManager.Instance.DoesObjectExist(reverted), Is.False);
        }

        [Test]
        public void CommitAllWritesNewAndEditedObjectsAndDeletesTheMarkedOnes()
        {
            EditManager manager = new EditManager();
            Uuid untouched = Stored(), edited = Stored(), deleted = Stored();
            IObjectDef created = ObjectManager.Instance.CreateObject();
            manager.Load(new List<Uuid> { untouched, edited, deleted });
            manager.SetExportType(created.Uuid, EditType.New);
            // The edit is made on the cached object before it is marked Edit.
            ObjectManager.Instance.GetObject(edited).GetComponent("header").SetValue("author", "Ann");
            manager.SetExportType(edited, EditType.Edit);
            manager.SetExportType(deleted, EditType.Delete);
            List<Uuid> committed = null;
            // The handler keeps the list passed to AllObjectsCommitted, checked below to hold only
            // the marked objects and not the untouched one.
            manager.AllObjectsCommitted += delegate(object sender, List<Uuid> uuids) { committed = uuids; };

            manager.CommitAll();

            Assert.That(committed, Is.EquivalentTo(new[] { edited, deleted, created.Uuid }));
            Assert.That(ObjectManager.Instance.DoesObjectExist(deleted), Is.False);
            Assert.That(File.Exists(Path.Combine(ObjectsFolder.Objects, created.Uuid.ToString(), "object.xml")));
            // Clearing the cache makes the next GetObject reread the object from disk, which shows
            // the author change was written.
            ObjectManager.Instance.ClearCache(edited);
            Assert.That(ObjectManager.Instance.GetObject(edited).GetComponent("header").GetData("author"), Is.EqualTo("Ann"));

            string list = Path.Combine(ObjectsFolder.Top, "uuids.txt");
            manager.WriteOut(list);
            // WriteOut writes one line per uuid, four in all. The untouched object's line is its
            // uuid followed by a tab.
            Assert.That(File.ReadAllLines(list), Has.Length.EqualTo(4).And.Contains(untouched + "\t"));
        }
    }
}
