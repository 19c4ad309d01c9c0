using System;

namespace Home.Anim.Repertoire
{
	/// <summary>
	/// Exceptions which occur in type Repertoire (otherwise dependent on the implementation) ...
	/// </summary>
	
	public class RepertoireException : Exception
	{
		/// <summary>
		/// instantiation ...
		/// </summary>
		
		public RepertoireException(string message)
			: base(message)
		{
		}
	}
}
