/*
 * Converts an XML document of sections, subsections and on-screen texts into a localisation output
 * file. LamsConverter.Load parses the input into an XmlDocument that Convert later reads, so Load
 * must be called first. Convert selects sections using a comma-separated section argument and
 * walks each subsection's onscreen_text entries. Each entry becomes a LocalisedPhrase holding a
 * "REF" pair followed by one pair per translation. Phrases go either into one LocalisationGroup
 * per subsection or into a flat list, and LocalisationFile.Write chooses the output format by
 * which list exists.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using Home.Object.Localisation;
using Home.Object;

namespace Home.Internal.Lams
{
    public class LamsConverter
    {
        public LamsConverter()
        {
            m_lamsFile = null;
        }

        public void Load( string inputFile )
        {
            m_lamsFile = new XmlDocument();
            m_lamsFile.Load( inputFile );
        }

        /// <summary>
        /// Split is called on section, so it must not be null; an empty string selects every
        /// section.
        /// </summary>
        public void Convert( string outputFile, string section, bool bGroups )
        {
            LocalisationFile file = new LocalisationFile( bGroups );

            // A missing body element leaves body null, and the SelectNodes calls below then throw
            // NullReferenceException.
            XmlNode body = m_lamsFile.DocumentElement.SelectSingleNode( "body" );

            string[] include;
            string[] exclude;
            ParseSectionArgument( section, out include, out exclude );

            XmlNodeList sectionList = null;
            if ( include.Length == 0 && exclude.Length == 0 )
            {
                sectionList = body.SelectNodes( "section" );
            }
            else
            {
                string sectionSelection = "";

                // Include entries take precedence: when the argument holds both plain and "!"
                // names, the exclusions are ignored.
                if ( include.Length > 0 )
                {
                    // List mode
                    foreach (string s in include)
                    {
                        // Each name is built into one XPath union, so "A,B" becomes
                        // section[@name="A"] | section[@name="B"].
                        if ( s == include[0] )
                        {
                            sectionSelection += string.Format( "section[@name=\"{0}\"]", s );
                        }
                        else if ( s != include[0] )
                        {
                            sectionSelection += string.Format( " | section[@name=\"{0}\"]", s );
                        }
                    }
                }
                else if ( exclude.Length > 0 )
                {
                    // Exclude mode
                    sectionSelection = "section[{0}]";
                    string excludeString = "";
                    foreach( string s in exclude )
                    {
                        if ( s == exclude[0] )
                        {
                            excludeString += string.Format( "@name!=\"{0}\"", s );
                        }
                        else if ( s != exclude[0] )
                        {
                            excludeString += string.Format( "and @name!=\"{0}\"", s );
                        }
                    }

                    sectionSelection = string.Format( sectionSelection, excludeString );
                }

                sectionList = body.SelectNodes( sectionSelection );
            }

            foreach ( XmlNode sectionNode in sectionList )
            {
                XmlNodeList subsectionList =
                    sectionNode.SelectNodes( "subsection" );
                foreach ( XmlNode subsectionNode in subsectionList )
                {
                    // group stays null when bGroups is false, and the checks further down use that
                    // null to choose the flat list instead.
                    LocalisationGroup group = null;
                    if (bGroups)
                    {
                        group = new LocalisationGroup();
                        // The subsection's name attribute later becomes the argument to new Uuid
                        // in LocalisationFile.Write.
                        group.Name = subsectionNode.Attributes["name"].Value;
                    }

                    XmlNodeList textList =
                        subsectionNode.SelectNodes( "onscreen_text" );
                    foreach ( XmlNode text in textList )
                    {
                        LocalisedPhrase phrase = new LocalisedPhrase();
                        XmlNode textSource = text.SelectSingleNode( "source/@unique_name" );
                        // The reference pair is always first in the list and uses the language key
                        // "REF", which Write reads back as the reference tag.
                        phrase.Localisations.Add( new LangTextPair( "REF", textSource.Value ) );

                        XmlNodeList translations =
                            text.SelectNodes( "translations/translation" );
                        foreach ( XmlNode transNode in translations )
                        {
                            string language = transNode.Attributes["lang"].Value;
                            // Only the bare code "en" is widened to "en-GB"; every other lang
                            // value passes through unchanged.
                            if ( language == "en" )
                            {
                                language = "en-GB";
                            }

                            XmlNode trans =
                                transNode.SelectSingleNode( "text" );
                            phrase.Localisations.Add(
                                new LangTextPair( language, trans.InnerText ) );
                        }

                        if (group != null)
                        {
                            group.Phrases.Add(phrase);
                        }
                        else
                        {
                            file.Phrases.Add(phrase);
                        }
                    }

                    // A group is added even when its subsection had no onscreen_text entries.
                    if (group != null)
                    {
                        file.Groups.Add(group);
                    }
                }
            }

            file.Write(outputFile);
        }

        /// <summary>
        /// Splits on commas and drops empty entries, so "Intro,,!Debug" gives include ["Intro"] and
        /// exclude ["Debug"]. TrimStart strips every leading '!', and surrounding spaces are kept
        /// as part of the name.
        /// </summary>
        private void ParseSectionArgument(string section, out string[] include, out string[] exclude)
        {
            string[] sections = section.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> incList = new List<string>();
            List<string> excList = new List<string>();

            foreach (string s in sections)
            {
                if (s.StartsWith("!"))
                {
                    excList.Add(s.TrimStart('!'));
                }
                else
                {
                    incList.Add(s);
                }
            }

            include = new string[incList.Count];
            exclude = new string[excList.Count];

            incList.CopyTo(include, 0);
            excList.CopyTo(exclude, 0);
        }

        private XmlDocument m_lamsFile;
    }

    /// <summary>
    /// One language code paired with its text; "REF" marks the reference name rather than a real
    /// language.
    /// </summary>
    internal class LangTextPair
    {
        public LangTextPair( string lang, string text )
        {
            m_language = lang; m_text = text;
        }
        public string Language { get { return m_language; } set { m_language = value; } }
        public string Text { get { return m_text; } set { m_text = value; } }
        private string m_language;
        private string m_text;
    }

    /// <summary>
    /// Ordered pairs for one on-screen text, built by Convert with the reference pair first.
    /// </summary>
    internal class LocalisedPhrase
    {
        public LocalisedPhrase()
        {
            m_localisations = new List<LangTextPair>();
        }
        public List<LangTextPair> Localisations { get { return m_localisations; } set { m_localisations = value; } }
        private List<LangTextPair> m_localisations;
    }

    /// <summary>
    /// Phrases from one subsection, named after that subsection.
    /// </summary>
    internal class LocalisationGroup
    {
        public LocalisationGroup()
        {
            m_phrases = new List<LocalisedPhrase>();
        }

        public string Name { get { return m_name; } set { m_name = value; } }
        public List<LocalisedPhrase> Phrases { get { return m_phrases; } set { m_phrases = value; } }

        private List<LocalisedPhrase> m_phrases;
        private string m_name;
    }

    internal class LocalisationFile
    {
        /// <summary>
        /// Only one of the two lists is created and the other stays null; Write relies on this to
        /// pick its output mode.
        /// </summary>
        public LocalisationFile( bool bGroups )
        {
            if (bGroups == true)
            {
                m_groups = new List<LocalisationGroup>();
            }
            else
            {
                m_phrases = new List<LocalisedPhrase>();
            }
        }

        public void Write( string filename )
        {
            // A null phrase list means the file was built in group mode.
            if (m_phrases == null)
            {
                LocalisationDocument doc =
                    LocalisationDocument.CreateNew(new System.Uri(System.IO.Path.GetFullPath(filename)));

                foreach ( LocalisationGroup group in m_groups )
                {
                    foreach ( LocalisedPhrase pair in group.Phrases )
                    {
                        string referenceTag = null;
                        // Keyed by language and including the "REF" entry itself; Dictionary.Add
                        // throws ArgumentException when a phrase repeats a language, for example a
                        // second "en" translation.
                        Dictionary<string, string> trans =
                            new Dictionary<string,string>();
                        
                        foreach ( LangTextPair pair2 in pair.Localisations )
                        {
                            if ( pair2.Language == "REF" )
                            {
                                referenceTag = pair2.Text;
                            }

                            trans.Add(pair2.Language, pair2.Text);
                        }

                        // Each phrase is added separately under its group's Uuid, so a group
                        // contributes one call per phrase.
                        doc.AddObjectLocalisation(
                            new Uuid(group.Name), referenceTag, trans);
                    }
                }

                doc.Write();
            }
            else
            {
                // Flat mode writes a LOCALISATION root element with one PHRASE child per phrase,
                // in insertion order.
                XmlDocument doc = new XmlDocument();

                XmlNode rootNode = doc.CreateElement( "LOCALISATION" );
                doc.AppendChild( rootNode );

                foreach ( LocalisedPhrase phrase in m_phrases )
                {
                    AppendPhrase( doc, doc.DocumentElement, phrase );
                }

                doc.Save( filename );
            }
            
        }

        /// <summary>
        /// Each pair becomes &lt;LANG ID="code"&gt;text&lt;/LANG&gt;; a phrase with REF "x" and
        /// en-GB "Hello" yields &lt;PHRASE&gt;&lt;LANG ID="REF"&gt;x&lt;/LANG&gt;&lt;LANG
        /// ID="en-GB"&gt;Hello&lt;/LANG&gt;&lt;/PHRASE&gt;.
        /// </summary>
        private void AppendPhrase( XmlDocument doc, XmlElement parent, LocalisedPhrase phrase )
        {
            XmlNode phraseNode = doc.CreateElement( "PHRASE" );

            foreach ( LangTextPair pair in phrase.Localisations )
            {
                XmlNode langNode = doc.CreateElement( "LANG" );
                XmlAttribute langAttrib = doc.CreateAttribute( "ID" );
                langAttrib.Value = pair.Language;
                langNode.Attributes.Append( langAttrib );
                langNode.InnerText = pair.Text;
                phraseNode.AppendChild( langNode );
            }

            parent.AppendChild( phraseNode );
        }

        /// <summary>
        /// Convert adds to these lists directly; the list left unused by the constructor returns
        /// null.
        /// </summary>
        internal List<LocalisedPhrase> Phrases { get { return m_phrases; } set { m_phrases = value; } }
        internal List<LocalisationGroup> Groups { get { return m_groups; } set { m_groups = value; } }

        private List<LocalisationGroup> m_groups;
        private List<LocalisedPhrase> m_phrases;
    }
}
