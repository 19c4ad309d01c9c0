/*
 * Brings a Perforce-based release notes file up to date from the changes made since the last run.
 * Main connects using the port and user stored in the registry, reads a named counter and the
 * latest change number, and uses them as a revision range. Each change in that range is turned
 * into a ReleaseNote from its form fields, and these notes are added to the notes loaded from the
 * XML file. The file is then rewritten and the counter is moved past the latest change, so the
 * next run starts where this one ended.
 */
using System;
using System.Collections.Generic;
using P4COM;
using ReleaseNoteGen;
using Microsoft.Win32;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace ReleaseParser
{
    class Program
    {
        static void Main(string[] args)
        {

            try
            {
                // ParseForms is turned on before connecting, and ChangeListToReleaseNote later
                // reads form fields by name through get_Var after each change -o.
                p4 p4 = new p4Class();
                p4.ParseForms();
                SetupP4Environment(p4);
                p4.Connect();
                // Arguments are checked only after connecting, so the usage text can append the
                // server's help on revision syntax.
                if (args.Length != 3)
                {
                    Console.WriteLine("Usage:");
                    Console.WriteLine("\tReleaseParser <output file> <depot filter> <counter name>");
                    Console.WriteLine("\nExample:");
                    Console.WriteLine("\tReleaseParser ReleaseNotes.xml //selrevex/... SelrevexReleaseNotes");
                    Console.WriteLine(string.Concat(p4.run("help revisions")));
                    return;
                }

                string releaseNotesFilename = args[0];
                string perforcePath = args[1];
                string counterName = args[2];
                char[] whitespace = new char[] { ' ', '\t', '\r', '\n' };
                // Both values are concatenated into p4 command strings, where whitespace would
                // split them into extra arguments.
                if (perforcePath.IndexOfAny(whitespace) >= 0 || counterName.IndexOfAny(whitespace) >= 0)
                {
                    Console.WriteLine("The depot filter and counter name must not contain whitespace.");
                    return;
                }
                // Get the change counter 
                int changeCounter = int.Parse(((string[])p4.run("counter " + counterName))[0]);
                int currentChange = int.Parse(((string[])p4.run("counter change"))[0]);

                string fromRevision = "@" + changeCounter.ToString();
                string toRevision = "@" + currentChange.ToString();

                // Only update when the counter does not run ahead of the latest change.
                if (changeCounter <= currentChange)
                {
                    // Open the current release notes, and update them.
                    List<ReleaseNote> releaseNotes = OpenReleaseNotes(releaseNotesFilename);
                    Console.WriteLine("Updating from {0} - {1},{2}", perforcePath, fromRevision, toRevision);
                    GetReleaseNotes(p4, perforcePath, fromRevision, toRevision, releaseNotes);
                    WriteReleaseNotes(releaseNotesFilename, releaseNotes);
                    // The counter is stored one past the last change covered. For example, a
                    // counter of 100 and a latest change of 120 cover @100,@120 and store 121.
                    string setCounterStr = "counter " + counterName + " " + (currentChange+1).ToString();
                    p4.run(setCounterStr);
                }
                p4.Disconnect();
            }
            catch (Exception e)
            {
                // Any failure, such as a parse error or a missing registry key, is appended as one
                // message line to ReleaseParserlog.txt in the working directory. A run that fails
                // before the counter update leaves the counter unchanged, so the next run repeats
                // the same range.
                FileInfo info = new FileInfo("ReleaseParserlog.txt");
                StreamWriter writer = info.AppendText();
                writer.Write(e.Message);
                writer.Write("\n");
                writer.Close();
            }
        }



        private static void SetupP4Environment(p4 p4)
        {
            // If this key is absent, OpenSubKey returns null, the next line throws, and the run
            // ends in Main's log handler.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Perforce\Environment");
            p4.Port = (string)key.GetValue("P4PORT");
            p4.User = (string)key.GetValue("P4USER");
            key.Close();
        }

        private static void GetReleaseNotes(p4 p4,
            string perforcePath, string fromRevision,
            string toRevision, List<ReleaseNote> releaseNotes)
        {
            // Extract the changes from that range
            string[] changes = (string[])p4.run("changes " + perforcePath + fromRevision + "," + toRevision);
            // Run through the list, looking for changes that have descriptions that
            // match the format.
            for (int i = changes.Length - 6; i >= 0; i -= 6)
            {
                string line1 = changes[i];
                int changeNum = int.Parse(line1.Substring("change ".Length));
                ReleaseNote note = ChangeListToReleaseNote(p4,changeNum);
                if (note != null)
                {
                    releaseNotes.Add(note);
                }
            }
        }

        private static ReleaseNote ChangeListToReleaseNote(p4 p4,int changeNum)
        {
            // Fetches the change form, whose fields are then read with get_Var.
            p4.run("change -o " + changeNum.ToString());
            ReleaseNote newnote = new ReleaseNote();
            newnote.Area = p4.get_Var("Area");
            newnote.ChangeList = changeNum;
            newnote.Description = p4.get_Var("ReleaseDescription");
            // A description that still begins with '<Optionally add' is treated as not filled in,
            // and the change yields no note.
            if (newnote.Description.StartsWith("<Optionally add"))
            {
                return null;
            }
            // DateTime.Parse uses the current culture, and a date it cannot read throws and aborts
            // the whole run.
            newnote.NoteDate = DateTime.Parse(p4.get_Var("Date"));
            // A NoteType outside these three names keeps the constructor's BugFix default.
            switch (p4.get_Var("NoteType"))
            {
                case "BugFix":
                    newnote.ReleaseType = ReleaseNoteType.BugFix;
                    break;
                case "Enhancement":
                    newnote.ReleaseType = ReleaseNoteType.Enhancement;
                    break;
                case "Feature":
                    newnote.ReleaseType = ReleaseNoteType.Feature;
                    break;
            }

            newnote.Version = p4.get_Var("Version");

            return newnote;
        }

        /// <summary>
        /// Builds a Perforce date revision specifier, with a colon between the date and the time.
        /// </summary>
        private static string DateTimeToRevision(DateTime datetime)
        {
            return "@" + datetime.ToString("yyyy/MM/dd:HH:mm:ss");
        }

        private static void WriteReleaseNotes(string releaseNotesFilename, List<ReleaseNote> releaseNotes)
        {
            // Existing and new notes are serialized together as one document.
            XmlSerializer serialize = new XmlSerializer(typeof(List<ReleaseNote>));
            // The document is written to a temporary file first, and the old file is replaced
            // only once the whole document has been written.
            string tempFilename = releaseNotesFilename + ".tmp";
            using (FileStream writer = File.Create(tempFilename))
            {
                serialize.Serialize(writer,releaseNotes);
            }
            // The old file is deleted first because File.Move throws when the destination already
            // exists.
            if (File.Exists(releaseNotesFilename))
            {
                File.Delete(releaseNotesFilename);
            }
            File.Move(tempFilename, releaseNotesFilename);
        }

        private static List<ReleaseNote> OpenReleaseNotes(string releaseNotesFilename)
        {
            List<ReleaseNote> releaseNotes;
            // When the file is missing, the run starts from an empty list, so the first run
            // creates the file.
            if (File.Exists(releaseNotesFilename))
            {
                XmlSerializer deserialize = new XmlSerializer(typeof(List<ReleaseNote>));
                StreamReader reader = File.OpenText(releaseNotesFilename);
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                releaseNotes = (List<ReleaseNote>)deserialize.Deserialize(XmlReader.Create(reader, readerSettings));
                reader.Close();
            }
            else
            {
                releaseNotes = new List<ReleaseNote>();
            }
            return releaseNotes;
        }

        private static DateTime GetServerDateTime(p4 p4)
        {
            Array infoArray = p4.run("info");
            foreach (string infoLine in infoArray)
            {
                if (infoLine.StartsWith("Server date:"))
                {
                    // Takes the 20 characters after the label, which must start with the date and
                    // time in yyyy/MM/dd HH:mm:ss form. A shorter line makes Substring throw.
                    string date = infoLine.Substring("Server date: ".Length, 20);
                    System.Globalization.DateTimeFormatInfo format = (System.Globalization.DateTimeFormatInfo)System.Globalization.DateTimeFormatInfo.CurrentInfo.Clone();
                    format.FullDateTimePattern = "yyyy/MM/dd HH:mm:ss";
                    return DateTime.Parse(date, format);
                }
            }
            // Reached only when no line of the info output starts with 'Server date:'.
            throw new ApplicationException("The info request did not return a server date");
        }
    }
}
