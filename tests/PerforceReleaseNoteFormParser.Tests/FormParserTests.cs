/*
 * Runs the form parser's entry point in-process on a temporary change form, first with out and
 * then with in. Out is expected to lift the RELEASE_NOTE element out of the description into
 * separate Area, NoteType, Version and ReleaseDescription fields. In is expected to fold those
 * fields back into a RELEASE_NOTE at the end of the description. Output uses CRLF line endings and
 * writes the attributes in the order area, ver, type.
 */
using System.IO;
using System.Reflection;
using NUnit.Framework;

namespace PerforceReleaseNoteFormParser.Tests
{
    [TestFixture]
    public class FormParserTests
    {
        static void Run(string direction, string form)
        {
            // Assembly.Load finds the parser by name, and its Main gets the two strings as one
            // string[].
            Assembly.Load("PerforceReleaseNoteFormParser").EntryPoint.Invoke(null, new object[] { new[] { direction, form } });
        }

        [Test]
        public void OutSplitsTheReleaseNoteAndInMergesItBack()
        {
            string form = Path.GetTempFileName();
            File.WriteAllText(form, "Change:\tnew\n\nDescription:\n\t<RELEASE_NOTE area=\"Tools\" type=\"BugFix\" ver=\"1.2\">Fixed crash</RELEASE_NOTE>Fixed the exporter\n\nFiles:\n\t//depot/a.txt\t# edit\n");

            Run("out", form);
            string text = File.ReadAllText(form);
            StringAssert.Contains("Description:\r\n\tFixed the exporter\r\n", text);
            StringAssert.Contains("Area:\tTools\r\n\r\nNoteType:\tBugFix\r\n\r\nVersion:\t1.2\r\n\r\nReleaseDescription:\r\n\tFixed crash\r\n", text);

            Run("in", form);
            StringAssert.Contains("Description:\r\n\tFixed the exporter\r\n\t<RELEASE_NOTE area=\"Tools\" ver=\"1.2\" type=\"BugFix\">Fixed crash\r\n\t</RELEASE_NOTE>", File.ReadAllText(form));
            File.Delete(form);
        }
    }
}
