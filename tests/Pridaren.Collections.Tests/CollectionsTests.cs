/*
 * Exercises the Pridaren.Collections types: value equality of Path, the order and timing of
 * ListWithEvents events, the storage lifetime of a LightweightList subclass, per-key values in
 * Multimap, and removal in WeakReferenceList. The class has no TestFixture attribute, and NUnit
 * finds it through its Test methods.
 */
using System.Collections.Generic;
using NUnit.Framework;
using Pridaren.Collections;

namespace Pridaren.Collections.Tests
{
    public class CollectionsTests
    {
        [Test]
        public void PathsAreEqualByTheirItems()
        {
            var set = new Set<Path<string>> { new Path<string>(new[] { "a", "b" }) };
            // A Path built from a List equals one built from an array with the same items, but
            // reversed items do not match.
            Assert.IsTrue(set.Contains(new Path<string>(new List<string> { "a", "b" })));
            Assert.IsFalse(set.Contains(new Path<string>(new[] { "b", "a" })));
            Assert.AreEqual("b", new Path<string>(new[] { "a", "b" }).Last);
        }

        [Test]
        public void ListWithEventsReportsEachChange()
        {
            var list = new ListWithEvents<string>();
            var log = new List<string>();
            // Each handler also logs the list's count, which shows whether it fires before or
            // after the change.
            list.ElementInserting += (s, e) => log.Add("+" + e.Element + list.Count);
            list.ElementRemoved += (s, e) => log.Add("-" + e.Element + e.Index);
            list.ElementChanged += (s, e) => log.Add(e.OldElement + ">" + e.NewElement);
            list.Clearing += (s, e) => log.Add("clear" + list.Count);

            list.Add("a");
            list.Add("b");
            list[1] = "c";
            list.RemoveAt(0);
            list.Clear();

            // +a0 and +b1 show ElementInserting fires before the item is added, -a0 shows RemoveAt
            // reports the old index 0, and clear1 shows Clearing fires while one item remains.
            Assert.AreEqual(new[] { "+a0", "+b1", "b>c", "-a0", "clear1" }, log);
        }

        /// <summary>
        /// Counts CreateList calls and exposes the store, so the test can see when the base class
        /// creates and drops its list.
        /// </summary>
        private class Lazy : LightweightList<string>
        {
            public IList<string> Store;
            public int Made;
            protected override IList<string> CreateList() { Made++; return Store = new List<string>(); }
            protected override IList<string> GetList() { return Store; }
            protected override void DestroyList() { Store = null; }
        }

        [Test]
        public void LightweightListHasStorageOnlyWhileItHoldsItems()
        {
            var list = new Lazy();
            Assert.AreEqual(0, list.Count);
            Assert.IsNull(list.Store);
            list.Add("x");
            list.Insert(0, "w");
            Assert.AreEqual(new[] { "w", "x" }, list);
            list.Remove("w");
            list.RemoveAt(0);
            // Once the last item is gone, DestroyList has nulled the store; Made of 1 shows one
            // list served both the add and the insert.
            Assert.IsNull(list.Store);
            Assert.AreEqual(1, list.Made);
        }

        [Test]
        public void MultimapKeepsValuesPerKey()
        {
            var map = new Multimap<string, int>();
            map.Add("a", 1);
            map.Add("a", 2);
            Assert.AreEqual(new[] { 1, 2 }, map["a"]);
            Assert.IsTrue(map.Remove("a", 1));
            Assert.IsTrue(map.Remove("a", 2));
            Assert.IsFalse(map.ContainsKey("a"));
            // Once both values are removed the key is gone, yet indexing it returns an empty
            // collection rather than throwing.
            Assert.IsEmpty(map["a"]);
        }

        [Test]
        public void WeakReferenceListForgetsRemovedItems()
        {
            var list = new WeakReferenceList<string>();
            string a = "a", b = "b";
            list.AddReference(a);
            list.AddReference(b);
            list.RemoveReference(a);
            // Only b remains, and Empty is false while it is listed.
            Assert.AreEqual(new[] { "b" }, list.GetReferences());
            Assert.IsFalse(list.Empty);
        }
    }
}
