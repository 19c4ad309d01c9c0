using System.Collections.Generic;
using Home.ObjectCatalogueBrowser;
using NUnit.Framework;

namespace HomeObjectCatalogueBrowser.Tests
{
    [TestFixture]
    public class ActionUrlHandlerTests
    {
        [Test]
        public void TurnsActionLinksIntoTheirEvents()
        {
            List<string> events = new List<string>();
            ActionUrlHandler handler = new ActionUrlHandler();
            handler.OnObjectSelected += id => events.Add("select " + id);
            handler.OnViewAllObjects += () => events.Add("all");
            handler.OnAddObjectToInventory += uid => events.Add("add " + uid);
            handler.OnRemoveObjectFromInventory += uid => events.Add("remove " + uid);
            handler.OnViewObjectsByResource += id => events.Add("resource " + id);
            handler.OnViewObjectsByAuthor += name => events.Add("author " + name);
            handler.OnSortObjectsByUUID += () => events.Add("sort uuid");

            // Each recognised link returns true and raises exactly one event, carrying the id or
            // uuid query value as written.
            Assert.IsTrue(handler.Handle("action://showobject/?id=42"));
            Assert.IsTrue(handler.Handle("action://viewallobjects/"));
            Assert.IsTrue(handler.Handle("action://inventory/?action=add&uuid=0A1B-2C"));
            Assert.IsTrue(handler.Handle("action://inventory/?action=remove&uuid=0A1B-2C"));
            Assert.IsTrue(handler.Handle("action://viewobjectsforresource/?id=7"));
            // The space in "Jo Smith" reaches the event unchanged.
            Assert.IsTrue(handler.Handle("action://viewobjectsbyauthor/?id=Jo Smith"));
            Assert.IsTrue(handler.Handle("action://sortbyuuid/"));
            // Host matching is case-sensitive, so ShowObject is not recognised, and a non-action
            // scheme is refused. Neither raises an event.
            Assert.IsFalse(handler.Handle("action://ShowObject/?id=42"));
            Assert.IsFalse(handler.Handle("http://example.com/"));

            // The events arrive in the same order as the Handle calls, with none from the two
            // refused links.
            Assert.AreEqual(new[] { "select 42", "all", "add 0A1B-2C", "remove 0A1B-2C", "resource 7", "author Jo Smith", "sort uuid" }, events);
        }
    }
}
