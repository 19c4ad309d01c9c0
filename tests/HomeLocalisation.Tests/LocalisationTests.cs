/*
 * Tests Localisation against a two-phrase XML table loaded from a string. The current culture is
 * set to fr-FR first, and lookups are checked for the configured language, an explicit fallback,
 * the missing-phrase text or exception, and failed loads.
 */
using System.Collections.Generic;
using System.Globalization;
using NUnit.Framework;

namespace Home.Localisation.Tests
{
    [TestFixture]
    public class LocalisationTests
    {
        /// <summary>
        /// Title has en-GB and fr-FR text. Hint has only en-GB text, containing a literal backslash
        /// followed by n.
        /// </summary>
        private const string Table =
            "<PHRASES>" +
            "<PHRASE><LANG ID=\"REF\">Title</LANG><LANG ID=\"en-GB\">Scene Editor</LANG><LANG ID=\"fr-FR\">Editeur</LANG></PHRASE>" +
            "<PHRASE><LANG ID=\"REF\">Hint</LANG><LANG ID=\"en-GB\">Line one\\nLine two</LANG></PHRASE>" +
            "</PHRASES>";

        private Localisation Load()
        {
            // Load sets the shared Config culture to fr-FR before building the Localisation, so
            // lookups without a language use French.
            Home.Core.Config.Instance.CurrentCulture = new CultureInfo("fr-FR");
            Localisation loc = new Localisation();
            Assert.IsTrue(loc.LoadLocalisationsFromResource(Table));
            return loc;
        }

        [Test]
        public void PhrasesComeInTheConfiguredLanguageOrTheFallback()
        {
            Localisation loc = Load();
            Assert.AreEqual("Editeur", loc.GetPhrase("Title"));
            // There is no fr-FR Hint, so the en-GB fallback is returned, with the literal
            // backslash-n turned into a real newline.
            Assert.AreEqual("Line one\nLine two", loc.GetPhrase("Hint", "fr-FR", "en-GB"));
            // PhraseExists with only a key checks the current fr-FR culture, where Hint has no
            // text.
            Assert.IsFalse(loc.PhraseExists("Hint"));
            CollectionAssert.AreEquivalent(new[] { "en-GB", "fr-FR" }, loc.GetSupportedLanguages());
        }

        [Test]
        public void MissingPhraseGivesTextOrThrows()
        {
            Localisation loc = Load();
            // Without the throw flag, a phrase missing in the current language yields this
            // placeholder text holding the key.
            Assert.AreEqual("Not Localised (Key: Hint)", loc.GetPhrase("Hint"));
            loc.ThrowExceptionIfPhraseNotFound = true;
            Assert.Throws<KeyNotFoundException>(() => loc.GetPhrase("Nope"));
        }

        [Test]
        public void ABadTableLoadsNothing()
        {
            Localisation loc = Load();
            Assert.IsFalse(loc.LoadLocalisationsFromFile("/no/such/file.xml"));
            // A LANG element without an ID makes the load fail.
            Assert.IsFalse(loc.LoadLocalisationsFromResource("<PHRASES><PHRASE><LANG>x</LANG></PHRASE></PHRASES>"));
            // Title was loaded by Load, yet it is gone after the failed loads, so a failed load
            // leaves the table empty.
            Assert.IsFalse(loc.PhraseExists("Title", "en-GB"));
        }
    }
}
