/*
 * Read-only record for one object resource, pairing a numeric ID with a name, a path and a type
 * string, all fixed by the public constructor.
 */
namespace Home.ObjectDB
{
	using System;

	public class HomeObjectResource
	{
		//--- Fields ---
		private int				m_ID;
		private string			m_Name;
		private string			m_Path;
		private string			m_Type;

		//--- Constructors ---
		protected HomeObjectResource()
		{
		}

		/// <summary>
		/// Values are stored as given, with no checks.
		/// </summary>
		public HomeObjectResource(int ID, string name, string path, string type) : this()
		{
			m_ID	= ID;
			m_Name	= name;
			m_Path	= path;
			m_Type	= type;
		}

		//--- Properties ---
		public int ID
		{
			get
			{
				return m_ID;
			}
		}
		public string Name 
		{
			get
			{
				return m_Name;  
			}
		}
		public string Path
		{
			get
			{
				return m_Path;
			}
		}
		public string Type 
		{
			get
			{
				return m_Type;
			}
		}
	}
}
