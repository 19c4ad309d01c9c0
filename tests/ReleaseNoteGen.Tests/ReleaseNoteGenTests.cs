/*
 * Submits five changes to a fresh TestDepot, each with release-note fields in its changelist spec,
 * and sets counter ToolNotes to 2. It then runs ReleaseNoteGen over //tool/... and checks the
 * notes file it writes and the counter it leaves behind.
 */
using System;
using System.IO;
using System.Xml;
using NUnit.Framework;

namespace Games.Tests
{
    public class ReleaseNoteGenTests
    {
        /// <summary>
        /// Writes the file with the area as its content and opens it for add. The change spec is
        /// fetched with change -o, its fields are filled in, and it is fed back with change -i. The
        /// second word of the first output line is the new change number, for example 3 from
        /// "Change 3 created.".
        /// </summary>
        private static void Submit(TestDepot depot, string file, string area, string type, string text)
        {
            depot.Write(file, area);
            depot.P4.run("add //" + file);
            depot.P4.run("change -o");
            depot.P4.set_Var("Description", "a change");
            depot.P4.set_Var("Area", area);
            depot.P4.set_Var("NoteType", type);
            depot.P4.set_Var("Version", "1.0");
            depot.P4.set_Var("ReleaseDescription", text);
            string created = depot.P4.run("change -i")[0];
            depot.P4.run("submit -c " + created.Split(' ')[1]);
        }

        [Test]
        public void AppendsTheNotesOfChangesSinceTheCounterAndMovesIt()
        {
            TestDepot depot = new TestDepot();
            Submit(depot, "old/x.txt", "Before", "BugFix", "Before the counter");
            Submit(depot, "tool/a.txt", "Editor", "Feature", "New browser");
            Submit(depot, "other/b.txt", "Elsewhere", "BugFix", "Outside the filter");
            Submit(depot, "tool/c.txt", "Editor", "Enhancement", "<Optionally add release note information here>");
            Submit(depot, "tool/d.txt", "Core", "Unknown", "Faster saves");
            // The changes are numbered 1 to 5. With the counter at 2, change 1 is left out and
            // change 2 is the first note. Change 3 is outside //tool/..., change 4 still has the
            // placeholder text, and change 5 is kept.
            depot.P4.run("counter ToolNotes 2");
            // The registry that Mono keeps in files under HOME holds the port and user.
            string key = Path.Combine(depot.Root, "home/.mono/registry/CurrentUser/software/perforce/environment");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"P4PORT\" type=\"string\">" + depot.P4.Port
                + "</value><value name=\"P4USER\" type=\"string\">builder</value></values>");

            depot.RunProgram("ReleaseNoteGen.exe", "notes.xml //tool/... ToolNotes", Path.Combine(depot.Root, "home"));

            XmlDocument notes = new XmlDocument();
            notes.Load(Path.Combine(depot.Root, "notes.xml"));
            XmlNodeList list = notes.DocumentElement.ChildNodes;
            Assert.AreEqual(2, list.Count);
            // The area and type attributes come from the Area and NoteType fields, and changelist
            // is the change number.
            Assert.AreEqual("New browser|Editor|Feature|2", list[0].InnerText + "|" + list[0].Attributes["area"].Value
                + "|" + list[0].Attributes["type"].Value + "|" + list[0].Attributes["changelist"].Value);
            // Change 5 was submitted with NoteType Unknown but is written as BugFix.
            Assert.AreEqual("Faster saves|Core|BugFix|5", list[1].InnerText + "|" + list[1].Attributes["area"].Value
                + "|" + list[1].Attributes["type"].Value + "|" + list[1].Attributes["changelist"].Value);
            // The counter moves to 6, one past the last change read.
            Assert.AreEqual("6", depot.P4.run("counter ToolNotes")[0]);
        }
    }
}
