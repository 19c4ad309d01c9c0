namespace AgeRating
{
	/// <summary>
	/// One rating of a rating system, such as "PG". The display name defaults to the name.
	/// </summary>
	public class Rating
	{
		public Rating(string name, string description) : this(name, description, name)
		{
		}

		public Rating(string name, string description, string displayName)
		{
			m_name = name;
			m_description = description;
			m_displayName = displayName;
		}

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		public string Description
		{
			get
			{
				return m_description;
			}
		}

		public string DisplayName
		{
			get
			{
				return m_displayName;
			}
		}

		private string m_name;
		private string m_description;
		private string m_displayName;
	}
}
