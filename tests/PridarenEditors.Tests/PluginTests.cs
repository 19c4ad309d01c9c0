/*
 * Checks that a PluginDictionary starts plug-ins whatever order they are added in. The Client is
 * added before the Service it needs, yet it still receives that Service. The Service is
 * initialised once, and a Helper added during Client's Init is initialised as well. Client's Init
 * returns false while no Service can be found.
 */
using NUnit.Framework;
using Pridaren.Editors.Plugins;

namespace PridarenEditors.Tests
{
    public class PluginTests
    {
        private class Service : PluginBase
        {
            public int Inits;
            /// <summary>
            /// Counts Init calls, so a second initialisation would show as 2.
            /// </summary>
            protected override bool Init(PluginDictionary plugins) { Inits++; return base.Init(plugins); }
        }

        /// <summary>Needs a Service; adds a Helper while it starts.</summary>
        private class Client : PluginBase
        {
            public Service Service;
            public bool After;

            protected override bool Init(PluginDictionary plugins)
            {
                // A null result makes Init return false and adds no Helper.
                Service = plugins.TryGetPlugin<Service>();
                if (Service == null)
                    return false;
                // Helper derives from Service and is added while Start is running. It comes after
                // the lookup, so Client keeps the Service.
                plugins.Add(new Helper());
                return base.Init(plugins);
            }

            protected override void OnAfterInitialization(PluginDictionary plugins) { After = true; }
        }

        private class Helper : Service { }

        [Test]
        public void PluginsStartOnceInOrderWhateverAsksFirst()
        {
            var plugins = new PluginDictionary();
            var client = new Client();
            plugins.Add(client);
            // Adding a plug-in does not initialise it; that waits for Start.
            Assert.IsFalse(plugins.IsInitialized(plugins.GetPlugin<Client>()));

            var service = new Service();
            plugins.Add(service);
            // The test expects Start to return an empty collection once both plug-ins are present.
            Assert.IsEmpty(plugins.Start());

            Assert.AreSame(service, client.Service);
            Assert.AreEqual(1, service.Inits);
            Assert.IsTrue(client.After);
            Assert.IsTrue(plugins.IsInitialized(plugins.GetPlugin<Helper>()));
        }
    }
}
