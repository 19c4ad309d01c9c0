/*
 * Reads a sound bank from an XML file and exposes its sounds. Load parses the file and clears the
 * cached list. Sounds builds that list on first access from each /bank/sounds/sound node, and
 * GetSoundByName searches it in order. The SCREAM factory hands out this implementation.
 */
using System.Xml;
using System.Collections.Generic;
using System.IO;

namespace SceneInterfaces.Sound.SCREAM
{
    public class SCREAM
    {
        public static IBank CreateBank()
        {
            return new LiteBank();
        }
    }

    public class LiteBank : IBank
    {
        public void Load( string filename )
        {
            string actualFile = filename;
            // A .bnk path loads the matching .bank file instead, so sounds/ui.bnk reads
            // sounds/ui.bank, while other paths load as given.
            if ( filename.EndsWith( ".bnk" ) )
            {
                actualFile = Path.ChangeExtension( filename, ".bank" );
            }

            m_doc = new XmlDocument();
            // A null resolver stops the parser from fetching external resources named in the
            // document.
            m_doc.XmlResolver = null;
            m_doc.Load( actualFile );
            // Clearing the cache makes the next Sounds access rebuild from the newly loaded
            // document.
            m_sounds = null;
        }

        public List<SceneInterfaces.Sound.SCREAM.ISound> Sounds
        {
            get
            {
                if ( m_sounds == null )
                {
                    m_sounds = new List<SceneInterfaces.Sound.SCREAM.ISound>();

                    // Before any Load the result is an empty list, which stays cached until Load
                    // clears it.
                    if ( m_doc == null )
                        return m_sounds;

                    foreach ( XmlNode xml in m_doc.SelectNodes( "/bank/sounds/sound" ) )
                    {
                        XmlNode nameElem = xml.SelectSingleNode( "name" );
                        XmlNode hiddenElem = xml.SelectSingleNode( "hide" );
                        // A missing or empty name gives an empty string, and a missing or empty
                        // hide gives false.
                        string name = "";
                        bool hidden = false;

                        if ( nameElem != null && nameElem.FirstChild != null )
                        {
                            name = nameElem.FirstChild.Value;
                        }
                        if ( hiddenElem != null && hiddenElem.FirstChild != null )
                        {
                            // Only the exact text "True" marks a sound hidden, so "true" or "1"
                            // read as not hidden.
                            hidden = hiddenElem.FirstChild.Value == "True" ? true : false;
                        }

                        LiteSound newSound = new LiteSound( name, hidden );
                        m_sounds.Add( newSound );
                    }
                }
                return m_sounds;
            }
        }

        /// <summary>
        /// Builds the sound list if needed and returns the first sound with a matching name, or
        /// null when none matches.
        /// </summary>
        public SceneInterfaces.Sound.SCREAM.ISound GetSoundByName( string name )
        {
            foreach ( ISound sound in Sounds )
            {
                if ( sound.Name == name )
                    return sound;
            }

            return null;
        }

        XmlDocument m_doc;
        List<SceneInterfaces.Sound.SCREAM.ISound> m_sounds;
    }

    public class LiteSound : ISound
    {
        public LiteSound( string name, bool hidden )
        {
            m_name = name;
            m_hidden = hidden;
        }

        public bool Hidden
        {
            get
            {
                return m_hidden;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        string m_name;
        bool m_hidden;
    }
}
