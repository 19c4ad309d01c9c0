namespace Home.Object
{
	/// <summary>
	/// A file that replaces a local resource's own for one locale and age rating (the minimum age
	/// and parental control level it is shown from). Changes are written to the resource's
	/// entry in resources.xml.
	/// </summary>
	public class ResourceOverride
	{
		private string m_locale;
		private string m_filename;
		private int m_minAge;
		private int m_parentalControlLevel;

		internal ObjectResource Owner;

		public ResourceOverride(string locale, string filename, int minAge, int parentalControlLevel)
		{
			m_locale = locale;
			m_filename = filename;
			m_minAge = minAge;
			m_parentalControlLevel = parentalControlLevel;
		}

		public string Locale
		{
			get { return m_locale; }
			set { m_locale = value; Changed(); }
		}

		public string Filename
		{
			get { return m_filename; }
			set { m_filename = value; Changed(); }
		}

		public int MinAge
		{
			get { return m_minAge; }
			set { m_minAge = value; Changed(); }
		}

		public int ParentalControlLevel
		{
			get { return m_parentalControlLevel; }
			set { m_parentalControlLevel = value; Changed(); }
		}

		private void Changed()
		{
			if (Owner != null)
			{
				Owner.OverridesChanged();
			}
		}
	}
}
