using System;
using Pridaren.Utilities;


namespace Home.ObjectEditor
{
    public class ApplicationLocalisation
    {
        private Home.Localisation.Localisation m_localisation;
        static private ApplicationLocalisation m_instance;

        public ApplicationLocalisation()
        {
            // The constructor registers itself as the shared instance, so creating one directly
            // replaces whatever Instance returned before.
            m_instance = this;
            m_localisation = new Localisation.Localisation();
            m_localisation.CurrentLanguage = Home.Core.Config.Instance.CurrentCulture.Name;
            m_localisation.DefaultTextIfPhraseNotFound = "UnlocalizedContent";

            // A failed load throws here; because Instance builds lazily, the first GetPhrase call
            // anywhere in the editor raises it.
            if (!m_localisation.LoadLocalisationsFromResource(Properties.Resources.Localisation))
            {
                throw new Exception("Could not load localisation");
            }
        }

        /// <summary>
        /// Built on first access and then reused for every phrase lookup in the editor.
        /// </summary>
        static public ApplicationLocalisation Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new ApplicationLocalisation();
                }
                return m_instance;
            }
        }
        public string GetPhrase(string key)
        {
            // Looks the key up in the configured culture first and falls back to the "en-US" text
            // when that culture lacks the key.
            if (m_localisation.PhraseExists(key))
            {
                return m_localisation.GetPhrase(key);
            }
            else
            {
                return m_localisation.GetPhrase(key, "en-US");
            }
        }

        public Home.Localisation.Localisation Localisation
        {
            get
            {
                return m_localisation;
            }
        }
    }
}
