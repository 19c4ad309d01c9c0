/*
 * Holds one catalogue entry's ID, UID, name, language, maker and image paths as freely settable
 * properties. Both public constructors chain to the protected one, which sets the description, the
 * maker and the three image paths to empty strings, so these are never null unless later set so.
 * Name, language and UID get no such default.
 */
namespace Home.ObjectDB
{
    public class HomeOdcData
    {
        private int m_ID;
        private string m_Name;
        private string m_Description;
        private string m_Language;
        private string m_Maker;
        private string m_MakerImagePath;
        private string m_LargeImagePath;
        private string m_SmallImagePath;
        private string m_UID;

        #region Accessors
        /// <summary>
        /// ID is the only value every public constructor takes; UID is a separate string key that
        /// only the four-argument constructor sets.
        /// </summary>
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value;  }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value;  }
        }

        public string Language
        {
            get { return m_Language; }
            set { m_Language = value;  }
        }

        public string Maker
        {
            get { return m_Maker; }
            set { m_Maker = value;  }
        }

        public string MakerImagePath
        {
            get { return m_MakerImagePath; }
            set { m_MakerImagePath = value;  }
        }

        public string LargeImagePath
        {
            get { return m_LargeImagePath; }
            set { m_LargeImagePath = value;  }
        }

        public string SmallImagePath
        {
            get { return m_SmallImagePath; }
            set { m_SmallImagePath = value; }
        }

        public string UID
        {
            get { return m_UID; }
            set { m_UID = value;  }
        }

        #endregion

        protected HomeOdcData()
        {
            m_Maker = string.Empty;
            m_MakerImagePath = string.Empty;
            m_LargeImagePath = string.Empty;
            m_SmallImagePath = string.Empty;
            m_Description = string.Empty;
        }

        /// <summary>
        /// Sets only the ID, so UID, Name and Language stay null until assigned.
        /// </summary>
        public HomeOdcData(int ID)
            :this()
        {
            m_ID = ID;
        }

        /// <summary>
        /// Assigns the fields directly; the matching properties can overwrite any of them later.
        /// </summary>
        public HomeOdcData(int ID, string UID, string Name, string Language)
            :this()
        {
            m_ID = ID;
            m_UID = UID;
            m_Name = Name;
            m_Language = Language;
        }
    }
}
