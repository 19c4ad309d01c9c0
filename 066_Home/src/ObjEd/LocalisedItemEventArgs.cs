/*
 * Carries a language and the phrase before and after a change as read-only values for an event
 * handler. The constructor stores the three strings as given, null included, and nothing changes
 * them later.
 */
using System;

namespace Home.Object
{
    public class LocalisedItemEventArgs : EventArgs
    {
        #region Member Variables

        private string m_lang;
        private string m_oldPhrase;
        private string m_phrase;

        #endregion

        #region Construction
        public LocalisedItemEventArgs(string lang, string oldPhrase, string phrase)
        {
            m_lang = lang;
            m_oldPhrase = oldPhrase;
            m_phrase = phrase;
        }
        #endregion

        #region Accessors
        public string Lang
        {
            get { return m_lang; }
        }

        public string OldPhrase
        {
            get { return m_oldPhrase; }
        }

        public string Phrase
        {
            get { return m_phrase; }
        }
        #endregion
    }
}
