using System.Globalization;

namespace SceneInterfaces
{
    /// <summary>
    /// The scene model's phrases (the PHRASE/LANG table in Properties/Resources.resx, "localisation"),
    /// in the language of the UI culture, else in en-US.
    /// </summary>
    public class ApplicationLocalisation
    {
        private static ApplicationLocalisation s_instance;
        private readonly Home.Localisation.Localisation m_localisation = new Home.Localisation.Localisation();

        private ApplicationLocalisation()
        {
            m_localisation.CurrentLanguage = CultureInfo.CurrentUICulture.Name;
            m_localisation.LoadLocalisationsFromResource(Properties.Resources.localisation);
            m_localisation.DefaultTextIfPhraseNotFound = m_localisation.GetPhrase("UnlocalisedContent", "en-US");
        }

        public static ApplicationLocalisation Instance
        {
            get { return s_instance ?? (s_instance = new ApplicationLocalisation()); }
        }

        public string GetPhrase(string key)
        {
            return m_localisation.GetPhrase(key, m_localisation.CurrentLanguage, "en-US");
        }
    }
}
