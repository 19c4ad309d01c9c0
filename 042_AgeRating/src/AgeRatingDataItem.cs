/*
 * Holds one age rating entry: a rating system and a rating, each with a displayed name, plus a
 * minimum age, a parental control level, content descriptor strings, extra data and a list of
 * owner objects. Setting CountryCode also sets Default, so an entry with no country counts as the
 * default entry.
 */
using System;
using System.Collections.Generic;

namespace AgeRating
{
	public class AgeRatingDataItem
	{
		/// <summary>
		/// Both lists start empty rather than null, so callers can add to ContentDescriptors and
		/// Owners straight away.
		/// </summary>
		public AgeRatingDataItem()
		{
			m_contentDescriptors = new List<string>();
			m_owners = new List<object>();
		}

		private bool m_bDefault;
		/// <summary>
		/// Default can also be set directly. SaveData in the form does this for entries with no
		/// country code instead of assigning CountryCode.
		/// </summary>
		public bool Default
		{
			get { return m_bDefault; }
			set { m_bDefault = value; }
		}

	    private string m_countryCode;
        public string CountryCode
		{
			get { return m_countryCode; }
			set 
            {
                // An empty string is stored as null, so both "" and null mean an entry with no
                // country code.
                if (value == "")
                {
                    m_countryCode = null;
                }
                else
                {
                    m_countryCode = value; 
                }
                // Default is recomputed on every set. Assigning a code after Default was set to
                // true therefore clears it again.
                Default = m_countryCode == null; //if it isnt set it is default
            }
		}

		private string m_ratingSystem;
		public string RatingSystem
		{
			get { return m_ratingSystem; }
			set { m_ratingSystem = value; }
		}


        private string m_displayedRatingSystem;
        public string DisplayedRatingSystem
        {
            get { return m_displayedRatingSystem; }
            set { m_displayedRatingSystem = value; }
        }

		private string m_rating;
		public string Rating
		{
			get { return m_rating; }
			set { m_rating = value; }
		}

        private string m_displayedRating;
        public string DisplayedRating
        {
            get { return m_displayedRating; }
            set { m_displayedRating = value; }
        }

		private System.Nullable<int> m_minimumAge;
		public System.Nullable<int> MinimumAge
		{
			get { return m_minimumAge; }
			set { m_minimumAge = value; }
		}

		private System.Nullable<int> m_parentalControlLevel;
		public System.Nullable<int> ParentalControlLevel
		{
			get { return m_parentalControlLevel; }
			set { m_parentalControlLevel = value; }
		}

		private List<string> m_contentDescriptors;
		public List<string> ContentDescriptors
		{
			get { return m_contentDescriptors; }
			set { m_contentDescriptors = value; }
		}

		private string m_additionalData;
		public string AdditionalData
		{
			get { return m_additionalData; }
			set { m_additionalData = value; }
		}

		//used to store the owner object - so we can track back to original age rating data.
		private List<Object> m_owners;
		public List<Object> Owners
		{
			get { return m_owners; }
			set { m_owners = value; }
		}
	}
}
