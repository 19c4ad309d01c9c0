using System.Collections.Generic;

namespace AgeRating
{
	/// <summary>
	/// A rating system from the embedded rating data: its ratings, its content descriptors and the
	/// codes of the countries that use it.
	/// </summary>
	public class RatingSystem
	{
		public RatingSystem()
		{
			m_ratings = new List<Rating>();
			m_contentDescriptors = new List<string>();
			m_countries = new List<string>();
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return m_displayName;
			}
			set
			{
				m_displayName = value;
			}
		}

		public List<Rating> Ratings
		{
			get
			{
				return m_ratings;
			}
		}

		public List<string> ContentDescriptors
		{
			get
			{
				return m_contentDescriptors;
			}
		}

		public List<string> Countries
		{
			get
			{
				return m_countries;
			}
		}

		private string m_name;
		private string m_displayName;
		private List<Rating> m_ratings;
		private List<string> m_contentDescriptors;
		private List<string> m_countries;
	}
}
