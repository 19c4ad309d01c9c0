/*
 * Checks that PluginFramework runs each configured plugin with the keys chosen for it, the input
 * path and the resource root, and that it logs the results as XML. Checker turns every key it
 * receives into an error and then clears the list. This lets the test tell whether the framework
 * hands each run its own copy of the configured keys.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NUnit.Framework;

namespace Home.Plugin.Tests
{
    public class PluginFrameworkTests
    {
        enum Check { Names, Sizes }

        /// <summary>Reports which of its checks it was asked to run, on which input and root.</summary>
        class Checker : PluginBase
        {
            public Checker()
            {
                RegisterComponent(new PluginComponent(Check.Names, "names"));
                RegisterComponent(new PluginComponent(Check.Sizes, "sizes"));
            }

            public override PluginResult Run(string inputPath, string resourceRoot, List<object> components)
            {
                PluginResult result = new PluginResult();
                foreach (object key in components)
                    result.Error(key + " of " + inputPath + " in " + resourceRoot);
                components.Clear();
                return result;
            }
        }

        [Test]
        public void ProcessPluginsRunsEachConfiguredPluginOnTheChosenChecksAndLogsTheResults()
        {
            Checker checker = new Checker();
            // ComponentKeys has to return a copy: removing Sizes here must leave the registered
            // keys intact, which the last assertion checks.
            List<object> keys = checker.ComponentKeys;
            keys.Remove(Check.Sizes);
            PluginConfiguration config = new PluginConfiguration();
            config.Add(checker, keys, "build");
            string log = Path.GetTempFileName();
            PluginFramework framework = new PluginFramework("a.scene", config) { EnableLogging = true, LogFile = log };

            // The second run only reports an error if the framework passes fresh keys each time;
            // otherwise Checker's Clear from the first run would leave it with nothing.
            PluginResultsSet first = framework.ProcessPlugins();
            PluginResultsSet second = framework.ProcessPlugins();

            Assert.That(first.Results.Single().Errors.Select(m => m.Message), Is.EqualTo(new[] { "Names of a.scene in build" }));
            Assert.That(second.Results.Single().All.Count, Is.EqualTo(1), "a run doesn't change the configured keys");
            Assert.That(XDocument.Load(log).Root.Element("result").Element("error").Value, Is.EqualTo("Names of a.scene in build"));
            Assert.That(checker.ComponentKeys, Is.EqualTo(new object[] { Check.Names, Check.Sizes }));
            File.Delete(log);
        }
    }
}
