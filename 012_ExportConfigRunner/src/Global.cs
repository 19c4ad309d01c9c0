namespace ExportConfigRunner
{
	/// <summary>
	/// Global constants
	/// </summary>
	public class Global
	{
		/// <summary>
		/// Default for Obj and Param fields that the XML never set.
		/// </summary>
		public static string NotInited = "NotInited";
	}
}// namespace
