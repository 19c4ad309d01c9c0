using System.Collections.Generic;

namespace AgeRating
{
	/// <summary>
	/// The age rating entries of one item, which AgeRatingForm edits in place.
	/// </summary>
	public interface IAgeRatingData
	{
		List<AgeRatingDataItem> AgeRatingData { get; }
	}

	/// <summary>
	/// IAgeRatingData over a plain list.
	/// </summary>
	public class SimpleAgeRatingData : IAgeRatingData
	{
		public List<AgeRatingDataItem> AgeRatingData
		{
			get
			{
				return m_ageRatingData;
			}
		}

		private List<AgeRatingDataItem> m_ageRatingData = new List<AgeRatingDataItem>();
	}
}
