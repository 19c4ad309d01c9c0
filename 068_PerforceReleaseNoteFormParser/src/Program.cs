/*
 * Reads the form file named by the second argument, parses it into key/value fields, changes the
 * fields according to the mode in the first argument, and writes the result back to the same file.
 * With "in", a filled ReleaseDescription and its Area, Version and NoteType fields are folded into
 * Description as a RELEASE_NOTE XML element. With "out", that element is split back out into those
 * fields, or defaults are filled in when there is none. Exceptions from parsing, transforming or
 * writing are caught, and the stack trace plus the input form are emailed to the configured
 * recipients.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.IO;
using System.Net.Mail;

namespace PerforceReleaseNoteFormParser
{
    class Program
    {
        /// <summary>
        /// Compared by exact string equality in ParseReleaseNotesToDescription. The trailing
        /// newline matters: written as a multi-line field and parsed back, the value comes out as
        /// the same text plus "\n", so an untouched placeholder still matches.
        /// </summary>
        private static string DefaultReleaseDescription = "<Optionally add release note information here>\n";
        private static string DefaultNoteType = "BugFix";

        static void Main(string[] args)
        {   
            // This read happens outside the try block, so a missing argument or unreadable file is
            // not reported by email.
            string form = File.ReadAllText(args[1]);

            bool generatedException = false;
            string exceptionInformation = "";

            Dictionary<string, string> DescriptionSet;
            try
            {
                DescriptionSet = ParseForm(form);
                // Any mode other than "in" or "out" skips both transforms, but the form is still
                // normalized and rewritten.
                switch (args[0])
                {
                    case "in":
                        ParseReleaseNotesToDescription(DescriptionSet);
                        break;
                    case "out":
                        ParseDescriptionToReleaseNotes(DescriptionSet);
                        break;
                }
                WriteForm(DescriptionSet, args[1]);

            }
            catch (Exception e)
            {
                generatedException = true;
                // The original form text is attached so that a parse failure can be reproduced
                // from the email alone.
                exceptionInformation = e.ToString() + "\n\nInput Form:\n" + form;
            }

            if (generatedException)
            {
                // Send an email with details about the error
                SmtpClient mailclient = new SmtpClient(Properties.Settings.Default.MailHost, 25);
                MailMessage message = new MailMessage();

                message.From = new MailAddress("tools.support@example.com");
                // The setting is passed as a single string, which the address collection can split
                // when it holds several comma-separated addresses.
                message.To.Add(Properties.Settings.Default.ErrorReportRecipients);

                message.Body = exceptionInformation;
                message.BodyEncoding = Encoding.UTF8;
                message.Subject = "[Home Tools Issue] Perforce Form Parse Error";

                try
                {
                    // A failed send is only printed to the console; the program then exits
                    // normally.
                    mailclient.Send(message);
                }
                // Catch the exceptions
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
           
        }


        /// <summary>
        /// Fields are emitted in the dictionary's enumeration order, each followed by a blank line,
        /// mirroring the layout ParseForm splits on.
        /// </summary>
        static void WriteForm(Dictionary<string, string> form, string path)
        {
            StringBuilder formText = new StringBuilder();

            

            foreach (KeyValuePair<string, string> i in form)
            {
                // Comments/Headers/Miscellaneous
                if (i.Key.StartsWith("#"))
                {
                    // Header and comment entries are stored with the whole text as the key and an
                    // empty value, so only the key is written.
                    formText.Append(i.Key);
                    formText.Append("\n\n");
                }
                // Single Line
                else if (!i.Value.Contains("\n"))
                {
                    formText.AppendFormat("{0}:\t{1}\n\n", i.Key, i.Value);
                }
                // Multiple Lines
                else
                {
                    // Worked example: "a\nb\n" becomes "a\n\tb\n\t" and then "a\n\tb\n" after the
                    // last tab is cut. Written as "Key:\n\ta\n\tb\n", it parses back to "a\nb\n".
                    string trimmed = i.Value.Replace("\n", "\n\t"); // Add tabs after newlines
                    trimmed = trimmed.Substring(0, trimmed.Length - 1); // Remove last tab character
                    formText.AppendFormat("{0}:\n\t{1}\n", i.Key, trimmed);
                }
            }

            // Everything is built with "\n" and converted to CRLF once at the end.
            formText.Replace("\n", "\r\n");
            File.WriteAllText(path, formText.ToString());
        }

        static void ParseDescriptionToReleaseNotes(Dictionary<string, string> form)
        {
            // Currently: <RELEASE_NOTE ... >xml</RELEASE_NOTE>description text

            string text = form["Description"];
            string pattern = "<RELEASE_NOTE";
            int releaseNoteStartPosition = text.IndexOf(pattern);

            if (text.StartsWith(pattern))
            {
                // If the xml is at the start of the description
                pattern = "</RELEASE_NOTE>";
                // If the closing tag is missing, IndexOf gives -1. The end position becomes 14,
                // LoadXml then gets a truncated element, throws, and the error email is sent.
                int releaseNoteEndPos = text.IndexOf(pattern) + pattern.Length; // Get the end pos, and skip past the pattern

                XmlDocument xml = new XmlDocument();
                // No external entities or DTDs are fetched while loading the note.
                xml.XmlResolver = null;
                xml.LoadXml(text.Substring(0, releaseNoteEndPos));

                // A missing attribute makes SelectSingleNode return null, and the resulting
                // exception takes the error path.
                form["Area"] = xml.SelectSingleNode("/RELEASE_NOTE/@area").Value;
                form["NoteType"] = xml.SelectSingleNode("/RELEASE_NOTE/@type").Value;
                form["Version"] = xml.SelectSingleNode("/RELEASE_NOTE/@ver").Value;
                form["ReleaseDescription"] = xml.SelectSingleNode("/RELEASE_NOTE").InnerText;

                // Only the text after the element remains as the normal description.
                form["Description"] = text.Substring(releaseNoteEndPos);
                if (!form["Description"].EndsWith("\n"))
                    form["Description"] = form["Description"] + "\n";

                if (!form["ReleaseDescription"].EndsWith("\n"))
                    form["ReleaseDescription"] = form["ReleaseDescription"] + "\n";

            }
            else if (releaseNoteStartPosition != -1)
            {
                // If the xml comes after some normal text
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                // Everything from the tag to the end of the text is loaded, so this branch only
                // works when the element is the last thing in Description. This is the layout that
                // ParseReleaseNotesToDescription produces.
                xml.LoadXml(text.Substring(releaseNoteStartPosition));

                form["Area"] = xml.SelectSingleNode("/RELEASE_NOTE/@area").Value;
                form["NoteType"] = xml.SelectSingleNode("/RELEASE_NOTE/@type").Value;
                form["Version"] = xml.SelectSingleNode("/RELEASE_NOTE/@ver").Value;
                form["ReleaseDescription"] = xml.SelectSingleNode("/RELEASE_NOTE").InnerText;

                form["Description"] = text.Substring(0, releaseNoteStartPosition);
                if (!form["Description"].EndsWith("\n"))
                    form["Description"] = form["Description"] + "\n";

                if (!form["ReleaseDescription"].EndsWith("\n"))
                    form["ReleaseDescription"] = form["ReleaseDescription"] + "\n";
            }
            // If there's no release notes in the form
            else
            {
                // These defaults create the fields if the form lacked them, so the next "in" run
                // finds a ReleaseDescription key.
                form["ReleaseDescription"] = DefaultReleaseDescription;
                form["Area"] = "";
                form["Version"] = "";
                form["NoteType"] = DefaultNoteType;
            }
        }

        static void ParseReleaseNotesToDescription(Dictionary<string, string> form)
        {

            // Check to see if the form has a release description
            if (form.ContainsKey("ReleaseDescription"))
            {
                // Copy the form data across to the description
                if (form["ReleaseDescription"] != DefaultReleaseDescription && form["ReleaseDescription"].Trim() != "")
                {

                    XmlDocument xml = new XmlDocument();

                    // Build xml
                    XmlElement releaseNotes = xml.CreateElement("RELEASE_NOTE");
                    releaseNotes.Attributes.Append(xml.CreateAttribute("area")).Value = form["Area"].Trim();
                    releaseNotes.Attributes.Append(xml.CreateAttribute("ver")).Value = form["Version"].Trim();
                    releaseNotes.Attributes.Append(xml.CreateAttribute("type")).Value = form["NoteType"].Trim();
                    // InnerText escapes markup characters, so the description cannot break the
                    // element.
                    releaseNotes.InnerText = form["ReleaseDescription"];

                    // Build back onto description
                    StringBuilder newDescription = new StringBuilder();
                    newDescription.Append(form["Description"]);
                    // The note goes after the existing text, which is why the "out" direction
                    // handles the trailing-element case.
                    newDescription.Append(releaseNotes.OuterXml);
                    newDescription.Append("\n\n");

                    form["Description"] = newDescription.ToString();
                }
            }
        }

        static Dictionary<string, string> ParseForm(string form)
        {
            // Normalizing line endings first keeps the split pattern and the newline checks below
            // working on "\n" only.
            form = form.Replace("\r\n", "\n"); // Convert /r/n to /n
            
            // Splits the form by newlines followed by a word with a ':' after it
            string[] result = Regex.Split(form, "\\n(?=\\w+:)");

            // Add throws on duplicate keys, so a repeated field name or two identical comment
            // blocks send the error email.
            Dictionary<string, string> d = new Dictionary<string, string>();

            int i;
            string header, data;
            foreach (string r in result)
            {
                if (r.StartsWith("#")) // Header or comment
                    d.Add(r, "");
                else
                {
                    // Otherwise the line is in the format "Key: Value"
                    i = r.IndexOf(':');
                    // A segment without a colon gives IndexOf -1, and Substring then throws.
                    header = r.Substring(0, i);
                    data = r.Substring(i + 1);

                    // A value starting with a newline is a multi-line field. Its tab indentation
                    // is stripped, and it is stored with exactly one trailing "\n", which
                    // WriteForm uses to pick the multi-line format.
                    if (data.StartsWith("\n"))
                    {
                        data = data.Replace("\n\t", "\n");
                        data = data.Trim();
                        data += "\n";
                    }

                    // trim if it starts with a tab, i.e. we have copied the input across
                    if (data.StartsWith("\t"))
                    {
                        // Example: "Key:\tvalue\n" yields data "\tvalue\n", which is trimmed to
                        // "value" and later written back on one line.
                        data = data.Trim();
                    }

                    d.Add(header, data);
                }
            }

            return d;
        }
    }
}
