/*
 * Reads repertoire XML from temporary files with RepertoireSerializer and checks the messages
 * recorded in a PluginResult while parsing and validating. The shared Xml holds two actions both
 * named Wave, each with one state Up playing the same skeletal animation. Parsing that text gives
 * no messages, but Validate flags the repeated name. Other tests edit the text or write a minimal
 * file to reach particular parse errors, and write files back with WriteToFile to see what is
 * kept.
 */
using System.IO;
using System.Linq;
using Home.Anim.Repertoire;
using Home.Plugin;
using NUnit.Framework;

namespace HomeAnimRepertoire.Tests
{
    [TestFixture]
    public class RepertoireTests
    {
        /// <summary>
        /// Both actions are named Wave and use the same resource; only the first has an
        /// initial_state.
        /// </summary>
        const string Xml =
            "<repertoire version='1.00.00'><actions>" +
            "<action><name>Wave</name><initial_state>Up</initial_state>" +
            "<state><name>Up</name><animation><type>SKELETAL</type><resource>anims/wave.anim</resource></animation></state></action>" +
            "<action><name>Wave</name><state><name>Up</name><animation><type>SKELETAL</type><resource>anims/wave.anim</resource></animation></state></action>" +
            "</actions></repertoire>";

        [Test]
        public void FileRoundTripKeepsActionsAndAnimations()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Xml);
            PluginResult parse = new PluginResult();
            Repertoire rep = RepertoireSerializer.ReadFromFile(file, parse);
            Assert.AreEqual(0, parse.All.Count());
            // ListAnimResources returns the resource once, although two states name it.
            Assert.AreEqual(new[] { "anims/wave.anim" }, rep.ListAnimResources().ToArray());

            Assert.IsTrue(RepertoireSerializer.WriteToFile(rep, file));
            // The overload with no PluginResult is used where messages are not checked.
            Repertoire again = RepertoireSerializer.ReadFromFile(file);
            // Both Wave actions survive the write and read, so the duplicate is kept and not
            // merged.
            Assert.AreEqual(2, again.Actions.Count);
            Assert.AreEqual("Up", again.Actions[0].States[0].Name);
            File.Delete(file);
        }

        [Test]
        public void ValidateReportsDuplicateActionUnderItsPath()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Xml);
            Repertoire rep = RepertoireSerializer.ReadFromFile(file);
            File.Delete(file);
            PluginResult result = new PluginResult();
            rep.Validate(result);
            // The message is prefixed with the path of the list holding the duplicate, here
            // "Actions".
            CollectionAssert.Contains(result.Errors.Select(m => m.Message).ToList(), "Actions | Action name already exists: Wave");
        }

        [Test]
        public void ActionWithoutStatesIsAParseError()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<repertoire><actions><action><name>Sit</name></action></actions></repertoire>");
            PluginResult parse = new PluginResult();
            RepertoireSerializer.ReadFromFile(file, parse);
            File.Delete(file);
            // An action with a name but no state elements gives exactly one error, with the path
            // Actions then the action's name.
            Assert.AreEqual("Actions | Sit | Action contains no States", parse.Errors.Single().Message);
        }

        [Test]
        public void DurationWithoutValueIsAParseErrorAndIsSavedAsItWas()
        {
            string file = Path.GetTempFileName();
            // An empty duration element is added to the first action only, right after its
            // initial_state.
            File.WriteAllText(file, Xml.Replace("<initial_state>Up</initial_state>", "<initial_state>Up</initial_state><duration/>"));
            PluginResult parse = new PluginResult();
            Repertoire rep = RepertoireSerializer.ReadFromFile(file, parse);
            StringAssert.EndsWith("No value is specified", parse.Errors.Single().Message);

            // Writing keeps the empty duration as it was, so reading the saved file reports the
            // same single error again.
            Assert.IsTrue(RepertoireSerializer.WriteToFile(rep, file));
            parse = new PluginResult();
            RepertoireSerializer.ReadFromFile(file, parse);
            File.Delete(file);
            StringAssert.EndsWith("No value is specified", parse.Errors.Single().Message);
        }
    }
}
