/*
 * Loads the age rating catalogue once, from an XML resource embedded in this assembly, into static
 * tables: rating systems keyed by Name, and countries in document order. Systems must load before
 * countries, because each country's space-separated rating_system list is resolved against them,
 * which also records the country's code on each system. The static methods look entries up in
 * these tables. They also convert content descriptor codes, written as system Name, underscore and
 * zero-based index, to and from descriptor text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Home.Core.Embedded;

namespace AgeRating
{
	public static class AgeRatingResources
	{
		// constructor
		static AgeRatingResources()
		{
			m_countries = new List<Country>();
			m_ratingSystems = new Dictionary<string, RatingSystem>();
			
			string docContents = EmbeddedHelper.ReadEmbeddedContents(Assembly.GetExecutingAssembly(), m_ageRatingsFile);
			
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(docContents);
			
			LoadRatingSystems(doc);
			LoadCountries(doc);
		}
		
		private static void LoadRatingSystems(XmlDocument doc)
		{
			// Every system element needs a name attribute; a missing displayname falls back to the
			// name, and Dictionary.Add throws on a repeated name.
			XmlNodeList ratingSystems = doc.DocumentElement.SelectNodes("//system");
			foreach (XmlNode system in ratingSystems)
			{
				RatingSystem ratingSystem = new RatingSystem();
				ratingSystem.Name = system.Attributes["name"].Value;
				
				if (system.Attributes["displayname"] != null)
				{
					ratingSystem.DisplayName = system.Attributes["displayname"].Value;
				}
				else
				{
					ratingSystem.DisplayName = ratingSystem.Name;
				}
					
				XmlNodeList ratingsNodes = system.SelectNodes("rating");
				foreach (XmlNode ratingNode in ratingsNodes)
				{
					// Each rating needs name and description text; displayname is optional.
					XmlNode name = ratingNode.SelectSingleNode("name");
					XmlNode description = ratingNode.SelectSingleNode("description");
					XmlNode displayName = ratingNode.SelectSingleNode("displayname");
					if (displayName != null)
					{
						ratingSystem.Ratings.Add(new Rating(name.FirstChild.Value, description.FirstChild.Value, displayName.FirstChild.Value));
					}
					else
					{
						ratingSystem.Ratings.Add(new Rating(name.FirstChild.Value, description.FirstChild.Value));
					}
				}
				
				XmlNode descriptorsNode = system.SelectSingleNode("content_descriptors");
				if (descriptorsNode != null)
				{
					foreach (XmlNode descriptorItem in descriptorsNode.SelectNodes("descriptor"))
					{
						// The position in this list is the index used in descriptor codes.
						ratingSystem.ContentDescriptors.Add(descriptorItem.InnerText);
					}
				}

				m_ratingSystems.Add(ratingSystem.Name, ratingSystem);
			}			
		}
		
		private static void LoadCountries(XmlDocument doc)
		{
			XmlNodeList countryList = doc.DocumentElement.SelectNodes("//country");
			foreach (XmlNode countryNode in countryList)
			{
				Country country = new Country();
				country.Name = countryNode.SelectSingleNode("name").FirstChild.Value;
				country.Code = countryNode.SelectSingleNode("code").FirstChild.Value;
				country.Region = countryNode.SelectSingleNode("region").FirstChild.Value;
				string[] systems = null;
				// A country with a missing or empty rating_system is still added, with no systems.
				if (countryNode.SelectSingleNode("rating_system") != null && countryNode.SelectSingleNode("rating_system").FirstChild != null)
				{
					systems = countryNode.SelectSingleNode("rating_system").FirstChild.Value.Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
					foreach (string systemName in systems)
					{
						RatingSystem system = GetRatingSystemFromDisplayName(systemName);
						// An entry may be a display name or a Name; a display name is mapped to
						// its Name before the lookup.
						string countrySystemName = systemName;
						if (system != null)
						{
							countrySystemName = system.Name;
						}
						try
						{
							country.RatingSystems.Add(m_ratingSystems[countrySystemName]);
							m_ratingSystems[m_ratingSystems[countrySystemName].Name].Countries.Add(country.Code);
						}
						catch (Exception e)
						{
							System.Windows.Forms.MessageBox.Show("Error loading age rating data: " + e.Message);
						}
					}
				}
				m_countries.Add(country);
			}	
		}
		
		public static Country GetCountryByCode(string cc)
		{
			foreach (Country c in Countries)
			{
				if (c.Code == cc)
				{
					return c;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns the first Country whose Name matches exactly, or null.
		/// </summary>
		public static Country GetCodeByCountry(string countryName)
		{
			foreach (Country c in Countries)
			{
				if (c.Name == countryName)
				{
					return c;
				}
			}
			return null;
		}
		
		public static List<Country> Countries
		{
			get
			{
				return m_countries;
			}
		}
		
		public static Dictionary<string, RatingSystem> RatingSystems
		{
			get
			{
				return m_ratingSystems;
			}
		}
		
		public static List<string> GetDescriptorsForSystem(string systemName)
		{
			if (RatingSystems.ContainsKey(systemName))
			{
				RatingSystem rs = RatingSystems[systemName];
				if (rs != null)
				{
					return rs.ContentDescriptors;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Example: "SYS_2" gives 2; "SYS" or "SYS_x" gives -1.
		/// </summary>
		public static int GetDescriptorIndexFromCode(string code)
		{
			string[] descriptorIndex = code.Split(new char[]{'_'});
			int index;
			try
			{
				index = Convert.ToInt32(descriptorIndex[1]);
			}
			catch
			{
				return -1;
			}
			return index;
		}

		public static RatingSystem GetRatingSystemFromDisplayName(string displayName)
		{
			foreach (RatingSystem system in RatingSystems.Values)
			{
				if (system.DisplayName == displayName)
				{
					return system;
				}
			}
			return null;
		}

		public static Rating GetRatingFromDisplayName(RatingSystem ratingSystem, string displayName)
		{
			foreach (Rating rating in ratingSystem.Ratings)
			{
				if (rating.DisplayName == displayName)
				{
					return rating;
				}
			}
			return null;
		}

		public static string GetCodeFromDescriptor(RatingSystem ratingSystem, string descriptor)
		{
			int i = 0;
			foreach (string d in ratingSystem.ContentDescriptors)
			{
				if (d == descriptor)
				{
					// Counting from 0, the third descriptor of system "SYS" gives "SYS_2"; a
					// repeated descriptor maps to its first position.
					return ratingSystem.Name + "_" + i;
				}
				i++;
			}
			return null;
		}

		public static string GetDescriptorFromCode(string code)
		{
			string[] descriptorIndex = code.Split(new char[]{'_'});
			string systemName = descriptorIndex[0];
			int index = GetDescriptorIndexFromCode(code);
			if (index == -1)
			{
				return null;
			}
			// The index must fall within that system's descriptor list.
			List<string> descriptors = GetDescriptorsForSystem(systemName);
			if (descriptors == null)
			{
				return null;
			}
			
			return descriptors[index];
		}
		
		
		/// <summary>
		/// Filled once by the static constructor and returned directly by the properties, so every
		/// caller shares these instances.
		/// </summary>
		private static List<Country> m_countries;
		private static Dictionary<string, RatingSystem> m_ratingSystems;
		private const string m_ageRatingsFile = "AgeRating.Resources.age_rating_data.xml";
	}
}
