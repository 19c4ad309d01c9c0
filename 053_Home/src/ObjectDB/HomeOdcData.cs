/*
 * Mutable data record holding an ID, UID, name, language, maker, description and three image
 * paths, each behind a plain get/set property. Every constructor gives the optional text fields
 * empty-string defaults, and the chosen public constructor supplies the identity fields.
 */
namespace Home.ObjectDB
{
	public class HomeOdcData
	{
		//--- Fields ---
		private int			m_ID;
		private string		m_Name;
		private string		m_Description;
		private string		m_Language;
		private string		m_Maker;
		private	string		m_MakerImagePath;
		private string		m_LargeImagePath;
		private string		m_SmallImagePath;
		private string		m_UID;

		//--- Properties ---
		public int ID
		{
			get
			{
				return m_ID;
			}
			set
			{
				m_ID = value;
			}
		}
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}
		public string Description 
		{
			get
			{
				return m_Description;
			}
			set
			{
				m_Description = value;
			}
		}
		public string Language
		{
			get
			{
				return m_Language;
			}
			set
			{
				m_Language = value;
			}
		}
		public string Maker
		{
			get
			{
				return m_Maker;
			}
			set
			{
				m_Maker = value;
			}
		}
		public string MakerImagePath
		{
			get
			{
				return m_MakerImagePath;
			}
			set
			{
				m_MakerImagePath = value;
			}
		}
		public string LargeImagePath
		{
			get
			{
				return m_LargeImagePath;
			}
			set
			{
				m_LargeImagePath = value;
			}
		}
		public string SmallImagePath
		{
			get
			{
				return m_SmallImagePath;
			}
			set
			{
				m_SmallImagePath = value;
			}
		}
		public string UID
		{
			get
			{
				return m_UID;
			}
			set
			{
				m_UID = value;
			}
		}

		//--- Constructors ---
		protected HomeOdcData()
		{
			// The maker, its image path, the large and small image paths and the description start
			// empty, while Name, Language and UID are not set here and stay null until assigned.
			m_Maker				= string.Empty;
			m_MakerImagePath	= string.Empty;
			m_LargeImagePath	= string.Empty;
			m_SmallImagePath	= string.Empty;
			m_Description		= string.Empty;
		}

		/// <summary>
		/// Only the ID is set, so UID, Name and Language stay null until their setters are used.
		/// </summary>
		public HomeOdcData(int ID) : this()
		{
			m_ID = ID;
		}

		public HomeOdcData(int ID, string UID, string Name, string Language) : this()
		{
			m_ID			= ID;
			m_UID			= UID;
			m_Name			= Name;
			m_Language		= Language;
		}
	}
}
