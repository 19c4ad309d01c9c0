/*
 * Tests the object database that tracks the objects folder. Write updates the active HomeObjectDB,
 * which answers searches by name, author, resource path, category and uuid; the Finder and
 * ObjectService query the same data. A watcher also indexes object folders copied in directly and
 * signals OnUpdateComplete when an update finishes. Every test writes into the shared fixture
 * folder, so most assertions check containment rather than exact results.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;
using Home.Object;
using Home.Object.Search;
using Home.ObjectDB;
using NUnit.Framework;

namespace Home.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Reduces results to their UID strings so they can be compared with Uuid.ToString().
        /// </summary>
        static List<string> Uids(List<HomeObject> found)
        {
            return found.Select(o => o.UID).ToList();
        }

        [Test]
        public void WrittenObjectIsFoundByNameAuthorResourceAndCategory()
        {
            IObjectDef chair = ObjectTests.CreateNamed("chair_name", "Chair");
            chair.GetComponent("header").SetValue("author", "Bea");
            chair.AddLocalResource(chair.CreateLocalResource("model", "furniture/chair.mdl"));
            chair.Metadata.SetData("furniture", "seating");
            chair.Write();

            HomeObjectDB db = HomeObjectDBManager.Instance.ActiveDatabase;
            string uid = chair.Uuid.ToString();
            Assert.That(Uids(db.FindObjectsByName("chair_name", HomeDBSearchOptions.ExactMatch)), Does.Contain(uid));
            Assert.That(Uids(db.FindObjectsByAuthor("Bea")), Does.Contain(uid));
            Assert.That(db.GetObjectHeaderByUuid(chair.Uuid).Author, Is.EqualTo("Bea"));
            // LikeMatch finds the fragment chair.mdl inside furniture/chair.mdl; ExactMatch needs
            // the whole stored path, so the same fragment misses.
            Assert.That(Uids(db.FindObjectsByResourcePath("chair.mdl", HomeDBSearchOptions.LikeMatch)), Does.Contain(uid));
            Assert.That(Uids(db.FindObjectsByResourcePath("chair.mdl", HomeDBSearchOptions.ExactMatch)), Does.Not.Contain(uid));
            Assert.That(Uids(db.FindObjectsByCategory("furniture")), Does.Contain(uid));
            Assert.That(db.FindOdcsByName("Chair", HomeDBSearchOptions.LikeMatch).Select(o => o.UID), Does.Contain(uid));
        }

        [Test]
        public void DroppingASharedResourceKeepsTheOtherObjectsLink()
        {
            IObjectDef first = ObjectTests.CreateNamed("shelf_name", "Shelf");
            first.AddLocalResource(first.CreateLocalResource("model", "furniture/shared_shelf.mdl"));
            first.Write();
            IObjectDef second = ObjectTests.CreateNamed("rack_name", "Rack");
            second.AddLocalResource(second.CreateLocalResource("model", "furniture/shared_shelf.mdl"));
            second.Write();

            // Removing the resource from one object must drop only that object's link; the shared
            // path stays indexed for the other object.
            first.RemoveResource(first.GetResources("model")[0]);
            first.Write();

            HomeObjectDB db = HomeObjectDBManager.Instance.ActiveDatabase;
            List<string> found = Uids(db.FindObjectsByResourcePath("shared_shelf.mdl", HomeDBSearchOptions.LikeMatch));
            Assert.That(found, Does.Contain(second.Uuid.ToString()));
            Assert.That(found, Does.Not.Contain(first.Uuid.ToString()));
        }

        [Test]
        public void FinderFindsObjectsByNameAsync()
        {
            IObjectDef desk = ObjectTests.CreateNamed("desk_name", "Writing desk");
            desk.Write();

            Finder finder = Finder.Create(false);
            finder.SearchFilters.Add(new NameFilter("Writing"));
            var done = new System.Threading.ManualResetEvent(false);
            // FindObjectInfosAsync returns before the search ends, so the completion event lets
            // the test wait up to ten seconds instead of polling.
            finder.FinderComplete += e => done.Set();
            finder.FindObjectInfosAsync();

            Assert.That(done.WaitOne(10000), Is.True);
            Assert.That(finder.ObjectInfoList.Select(i => i.Uuid.ToString()), Is.EqualTo(new[] { desk.Uuid.ToString() }));
        }

        [Test]
        public void ObjectServiceFindsTheBrowsersQueryAndRereadsByUuid()
        {
            IObjectDef stand = ObjectTests.CreateNamed("stand_name", "Lamp stand");
            stand.Write();
            var query = new Home.Object.Database.SearchQuery();
            // The filter text is part of the English name, not of the key stand_name, yet
            // FindByUuids reports the header name, which is the key.
            query.Filters.Add(new NameFilter("Lamp st"));

            Assert.That(ObjectManager.ObjectService.Find(query).Select(i => i.Uuid.ToString()), Is.EqualTo(new[] { stand.Uuid.ToString() }));
            Assert.That(ObjectManager.ObjectService.FindByUuids(new List<Uuid> { stand.Uuid }).Select(i => i.Name), Is.EqualTo(new[] { "stand_name" }));
        }

        [Test]
        public void RebuildIndexesTheObjectsOnDisk()
        {
            IObjectDef table = ObjectTests.CreateNamed("table_name", "Table");
            table.Write();
            HomeObjectDB db = HomeObjectDBManager.Instance.ActiveDatabase;

            // After the rebuild the object is indexed from disk, but it is absent from the
            // catalogue listing because the fixture's published catalogue stays empty.
            db.Rebuild();

            Assert.That(Uids(db.FindAllObjects()), Does.Contain(table.Uuid.ToString()));
            Assert.That(Uids(db.FindObjectsInCatalogue(true)), Does.Not.Contain(table.Uuid.ToString()));
        }

        [Test]
        public void CopiedObjectFolderIsIndexedByTheWatcher()
        {
            IObjectDef stool = ObjectTests.CreateNamed("stool_name", "Stool");
            stool.Write();
            Uuid copy = Uuid.NewUuid();
            string from = Path.Combine(ObjectsFolder.Objects, stool.Uuid.ToString());
            string to = Path.Combine(ObjectsFolder.Objects, copy.ToString());
            Directory.CreateDirectory(to);
            // The event wakes the loop after each update pass. Up to 30 one-second waits give the
            // watcher time, since the fixture sets the database to check its queue every 500 ms.
            var updated = new AutoResetEvent(false);
            HomeObjectDBManager.UpdateCompleteDelegate onUpdate = (sender, e) => updated.Set();
            HomeObjectDBManager.Instance.OnUpdateComplete += onUpdate;
            try
            {
                foreach (string file in Directory.GetFiles(from))
                {
                    File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
                }
                HomeObjectDB db = HomeObjectDBManager.Instance.ActiveDatabase;
                for (int i = 0; i < 30 && !Uids(db.FindAllObjects()).Contains(copy.ToString()); i++)
                {
                    updated.WaitOne(1000);
                }
                Assert.That(Uids(db.FindAllObjects()), Does.Contain(copy.ToString()));
            }
            finally
            {
                // Unsubscribing in finally keeps this handler off the process-wide manager for
                // later tests, even when the assertion fails.
                HomeObjectDBManager.Instance.OnUpdateComplete -= onUpdate;
            }
        }
    }
}
