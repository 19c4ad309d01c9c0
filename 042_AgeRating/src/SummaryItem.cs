using System.Drawing;
using System.Windows.Forms;

namespace AgeRating
{
	/// <summary>
	/// One row of AgeRatingForm's summary panel: a country, the rating that takes effect there and
	/// its minimum age. CurrentSystem is the system that gave the rating.
	/// </summary>
	public class SummaryItem : UserControl
	{
		public SummaryItem()
		{
			m_countryLabel.Location = new Point(0, 0);
			m_countryLabel.Size = new Size(150, 20);
			m_summaryLabel.Location = new Point(150, 0);
			m_summaryLabel.Size = new Size(180, 20);
			m_minAgeLabel.Location = new Point(330, 0);
			m_minAgeLabel.Size = new Size(40, 20);
			Controls.Add(m_countryLabel);
			Controls.Add(m_summaryLabel);
			Controls.Add(m_minAgeLabel);
			Size = new Size(370, 20);
		}

		public string Country
		{
			get
			{
				return m_countryLabel.Text;
			}
			set
			{
				m_countryLabel.Text = value;
			}
		}

		public string Summary
		{
			get
			{
				return m_summaryLabel.Text;
			}
			set
			{
				m_summaryLabel.Text = value;
			}
		}

		public string MinAgeStatus
		{
			get
			{
				return m_minAgeLabel.Text;
			}
			set
			{
				m_minAgeLabel.Text = value;
			}
		}

		public RatingSystem CurrentSystem
		{
			get
			{
				return m_currentSystem;
			}
			set
			{
				m_currentSystem = value;
			}
		}

		private Label m_countryLabel = new Label();
		private Label m_summaryLabel = new Label();
		private Label m_minAgeLabel = new Label();
		private RatingSystem m_currentSystem;
	}
}
