using System;
using System.Collections.Generic;

namespace Home.Object
{
    /// <summary>
    /// A localised text item.
    /// </summary>
    public partial class ObjectLocalisedItem
    {
        /// <summary>
        /// Maps a language code to its phrase; the key "REF" holds the reference string and is
        /// never treated as a language.
        /// </summary>
        private Dictionary<string, string> m_data;
        private string m_defaultLang = "en-GB";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="refString">The reference string.</param>
        internal ObjectLocalisedItem(string refString)
        {
            // The constructor fills every supported language with an empty phrase, so ContainsKey
            // is true for them at once and HasLanguage must test for non-empty text as well.
            m_data = new Dictionary<string, string>();

            // Add reference to the dictionary.
            m_data["REF"] = refString;

            // Add a blank entry for all languages (so we know that they are valid).
            foreach (string lang in SupportedLanguages)
            {
                m_data[lang] = "";
            }
        }

        internal void Bind(ObjectDef o)
        {
            // Changes to any phrase or to the reference are forwarded to the owning object;
            // binding twice would raise the handler twice per change.
            this.Changed += new LocalisedItemChangedHandler(o.LocalisedItemChanged);
            m_owner = o;
        }

        /// <summary>
        /// Set a localised phrase.
        /// </summary>
        /// <param name="lang">The language code</param>
        /// <param name="phrase">The localised phrase.</param>
        public void SetLocalisedPhrase(string lang, string phrase)
        {
            if (lang == "REF")
            {
                // "REF" is reserved so that SetReference is the only path that can replace the
                // reference string.
                throw new InvalidOperationException("Use SetReference() to set the reference");
            }

            if (m_data.ContainsKey(lang))
            {
                string oldPhrase = m_data[lang];
                m_data[lang] = phrase;
                // The event carries both the old and the new phrase, so a listener can tell what
                // changed.
                OnChanged(lang, oldPhrase, phrase);
            }
            else
            {
                m_data.Add(lang, phrase);
                // A language outside the supported list is still accepted and added; the event
                // then reports the old phrase as empty.
                OnChanged(lang, "", phrase);
            }
        }

        /// <summary>
        /// Get the localised phrase.
        /// </summary>
        /// <param name="lang">The language code.</param>
        /// <returns>The localised phrase (or reference if the phrase is not found in the phrase dictionary.</returns>
        public string GetLocalisedPhrase(string lang)
        {
            // Supported languages are always present, even when blank, so for them this returns
            // the empty string rather than falling back to en-GB or the reference.
            if (m_data.ContainsKey(lang))
            {
                return m_data[lang];
            }
            else if (m_data.ContainsKey(m_defaultLang))
            {
                return m_data[m_defaultLang];
            }

            return m_data["REF"];
        }

        /// <summary>
        /// Set the reference for this localised string.
        /// </summary>
        /// <remarks>This function does not change the reference in any dependencies.</remarks>
        /// <param name="oldReference">The old reference string.</param>
        /// <param name="newReference">The new reference string.</param>
        public void SetReference(string oldReference, string newReference)
        {
            // A blank or whitespace-only reference is refused: the old reference is used in its
            // place, so the event still fires but the stored value becomes the old one. Throws
            // if newReference is null.
            if (newReference.Trim() == "")
            {
                newReference = oldReference;
            }

            // The event is raised before the store, so a handler that reads Reference still sees
            // the old value.
            OnChanged("REF", oldReference, newReference);
            m_data["REF"] = newReference;
        }

        /// <summary>
        /// Returns true if the specifeid language exists and contains a valid phrase.
        /// </summary>
        /// <param name="lang">The language code.</param>
        /// <returns>Boolean.</returns>
        public bool HasLanguage(string lang)
        {
            // A language counts only if it is present and non-empty; a blank entry from the
            // constructor returns false.
            return m_data.ContainsKey(lang) && m_data[lang] != "";
        }

        /// <summary>
        /// Property used to access the reference string.
        /// </summary>
        public string Reference
        {
            get { return m_data["REF"]; }
        }

        /// <summary>
        /// The live dictionary is returned, including the "REF" entry; edits through it raise no
        /// Changed event.
        /// </summary>
        public Dictionary<string, string> Phrases
        {
            get { return m_data; }
        }

        public static string[] SupportedLanguages
        {
            get { return ObjectManager.SupportedLanguages; }
        }

        /// <summary>
        /// Event that is raised when an localised object is changed.
        /// </summary>
        public event LocalisedItemChangedHandler Changed;

        public void OnChanged(string lang, string oldPhrase, string phrase)
        {
            if (Changed != null)
            {
                Changed(this, new LocalisedItemEventArgs(lang, oldPhrase, phrase));
            }
        }

        /// <summary>
        /// Delegate to handle notifications that a localised string has changed.
        /// </summary>
        public delegate void LocalisedItemChangedHandler(object sender, LocalisedItemEventArgs e);
    }
}
