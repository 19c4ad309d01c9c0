using System;

namespace Home.TargetComms
{
	/// <summary>
	/// Exception thrown when a target manager call fails.
	/// </summary>
	public class PS3TargetException : Exception
	{
		private SNRESULT m_errorCode;
		
		/// <summary>
		/// No base message is passed; Message is built from the code instead.
		/// </summary>
		public PS3TargetException(SNRESULT errorCode)
		{
			m_errorCode = errorCode;
		}
		
		public SNRESULT ErrorCode
		{
			get
			{
				return m_errorCode;
			}
		}

		public override String Message
		{
			get
			{
				// The message is the name of the SNRESULT value.
				return ErrorCode.ToString();
			}
		}
		
	}
}
