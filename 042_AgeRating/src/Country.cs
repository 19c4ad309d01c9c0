/*
 * Plain data holder for one country: its name, code, region and the rating systems it uses, which
 * AgeRatingResources fills while loading.
 */
using System.Collections.Generic;

namespace AgeRating
{
	public class Country
	{
		/// <summary>
		/// Starts with an empty list so systems can be added without a null check.
		/// </summary>
		public Country()
		{
			m_ratingSystems = new List<RatingSystem>();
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
		
		public string Code
		{
			get
			{
				return m_code;
			}
			set
			{
				m_code = value;
			}
		}
		
		public string Region
		{
			get
			{
				return m_region;
			}
			set
			{
				m_region = value;
			}
		}
		
		public List<RatingSystem> RatingSystems
		{
			get
			{
				return m_ratingSystems;
			}
			set
			{
				m_ratingSystems = value;
			}
		}
		
		private string m_name;
		private string m_code;
		private string m_region;
		private List<RatingSystem> m_ratingSystems;
	}
}
