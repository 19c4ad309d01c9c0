using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace Home.Localisation
{
	public sealed class Localisation
	{
		private class Phrase
		{
			private string m_key;
			private Dictionary<string, string> m_localised;

			public string Key
			{
				get { return m_key; }
				set { m_key = value; }
			}

			public Dictionary<string, string> Localised
			{
				get { return m_localised; }
			}

			public Phrase()
			{
				m_localised = new Dictionary<string, string>();
				m_key = string.Empty;
			}
		}

		private string m_currentLanguage;
		
		private Dictionary<string, Phrase> m_phrases;
		
		private Dictionary<string, string> m_supportedLanguages;

		
		private bool m_throwExceptionIfPhraseNotFound;

		private string m_defaultNotLocalisedText;

		public string CurrentLanguage
		{
			get { return m_currentLanguage; }
			set { m_currentLanguage = value; }
		}

		public bool ThrowExceptionIfPhraseNotFound
		{
			get { return m_throwExceptionIfPhraseNotFound; }
			set { m_throwExceptionIfPhraseNotFound = value; }
		}

		public string DefaultTextIfPhraseNotFound
		{
			get { return m_defaultNotLocalisedText; }
			set	{ m_defaultNotLocalisedText = value; }
		}


		public Localisation()
		{
			m_phrases					= new Dictionary<string, Phrase>();			
			m_supportedLanguages		= new Dictionary<string, string>();

			// The starting language comes from the culture name held in Config, and GetPhrase(key)
			// and PhraseExists(key) use it.
			m_currentLanguage			= Home.Core.Config.Instance.CurrentCulture.Name;

			m_defaultNotLocalisedText	= "Not Localised";
			m_throwExceptionIfPhraseNotFound = false;
		}

		public string GetPhrase(string key)
		{
			return GetPhrase(key, m_currentLanguage);
		}

		public string GetPhrase(string key, string locale, string fallbackLanguage)
		{
			// if the string is not localised, then revert to the fallbackLanguage
			string phrase = null;

			// The fallback lookup applies the same missing-phrase rule, so if neither language has
			// the phrase the caller gets the placeholder or the exception.
			if(PhraseExists(key, locale))
				phrase = GetPhrase(key, locale);
			else
				phrase = GetPhrase(key, fallbackLanguage);
			
			return phrase;
		}

		public string GetPhrase(string key, string locale)
		{
			// look up the key using the locale specified and return the phrase
			string phrase = null;

			if(m_phrases.ContainsKey(key))
			{
				Phrase p = m_phrases[key];

				if(p.Localised.ContainsKey(locale))
					phrase = p.Localised[locale];
			}

			// A phrase is missing when either the key or its language is absent; the result is
			// then an exception or text such as "Not Localised (Key: Title)", depending on the
			// flag.
			if(phrase == null)
			{
				if(m_throwExceptionIfPhraseNotFound)
					throw new KeyNotFoundException(@"The phrase with the specified key: """ + key + @""" does not exist for this language: """ + locale + @"""");
				else
					return m_defaultNotLocalisedText + " (Key: " + key + ")";
			}

			return phrase;
		}

		public string[] GetSupportedLanguages()
		{
			string[] languages = new string[m_supportedLanguages.Count];

			m_supportedLanguages.Keys.CopyTo(languages, 0);

			return languages;
		}

		public bool IsLanguageSupported(string language)
		{
			return m_supportedLanguages.ContainsKey(language);
		}

		public bool PhraseExists(string key)
		{
			return PhraseExists(key, m_currentLanguage);
		}

		public bool PhraseExists(string key, string locale)
		{
			if(m_phrases.ContainsKey(key))
			{
				Phrase p = m_phrases[key];
			
				if(p.Localised.ContainsKey(locale))
					return true;
			}

			return false;
		}

		public bool LoadLocalisationsFromFile(string xmlPath)
		{
			// Existing data is cleared before the file is checked, so a missing or malformed file
			// leaves the instance empty.
			m_phrases.Clear();
			m_supportedLanguages.Clear();

			bool result = false;

			// if the file exists, then read the phrases from it
			if(File.Exists(xmlPath))
			{
				// create an XmlDocument and load the phrase data from the file into the document object
				XmlDocument document = new XmlDocument();
				document.XmlResolver = null;

				try
				{
					document.Load(xmlPath);
			
					result = LoadLocalisationsFromXmlDocument(document);
				}
				catch
				{
				}
			}

			return result;
		}

		public bool LoadLocalisationsFromResource(string xmlText)
		{
			m_phrases.Clear();
			m_supportedLanguages.Clear();

			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			bool result = false;

			try
			{
				document.LoadXml(xmlText);

				result = LoadLocalisationsFromXmlDocument(document);
			}
			catch
			{
			}

			return result;
		}

		private bool LoadLocalisationsFromXmlDocument(XmlDocument document)
		{
			bool result = false;

			try
			{
				// get the Document Element, i.e. <PHRASES></PHRASES> tags
				XmlElement documentElement	= document.DocumentElement;

				// get all elements containing a <PHRASE></PHRASE> tag
				XmlNodeList phraseNodes = documentElement.GetElementsByTagName("PHRASE");
				
				// loop through each phrase element until we are finished
				foreach(XmlNode phraseNode in phraseNodes)
				{
					Phrase p = new Phrase();
					
					// get child nodes / element nodes of the parent phrase node
					foreach(XmlNode child in phraseNode.ChildNodes)
					{
						// attributes <ATTR ID="xxx"></ATTR>, requires getting attribute collection from the child node
						XmlAttribute child_attr = child.Attributes["ID"];

						// Every child of a PHRASE element must carry an ID attribute; a missing
						// one, or a non-element child such as text or a comment, makes this lookup
						// fail, which aborts the whole load and returns false.
						if(child_attr.Value == "REF")
						{
							p.Key = child.FirstChild.Value;
						}
						else
						{
							// The first entry for a language wins; later duplicates within the
							// same phrase are ignored.
							if(!p.Localised.ContainsKey(child_attr.Value))
							{
								string phraseText = child.InnerText;

								// replace escaped \n sequences with real line breaks
								phraseText = phraseText.Replace(@"\n", "\n");

								p.Localised.Add(child_attr.Value, phraseText);
							}
				
							// for simplicity, we'll use the dictionary to eliminate duplicate country codes
							if(!m_supportedLanguages.ContainsKey(child_attr.Value))
								m_supportedLanguages.Add(child_attr.Value, child_attr.Value);
						}
					}

					// Phrases without a REF child are dropped, yet their languages still count as
					// supported. A second phrase with an already used key makes Add throw, ending
					// the load with false while earlier phrases stay loaded.
					if(p.Key != string.Empty)
						m_phrases.Add(p.Key, p);
				}

				result = true;
			}
			catch
			{
			}

			return result;
		}
	}
}
