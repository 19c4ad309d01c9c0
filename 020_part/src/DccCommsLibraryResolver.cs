/*
 * Answers assembly-resolve requests for DccComms with the assembly held in m_dccCommsAsm, and
 * others with null.
 */
using System;
using System.Reflection;

class DccCommsLibraryResolver
{
	public static Assembly m_dccCommsAsm;

	public static Assembly ResolveHandler(object sender, ResolveEventArgs args)
	{
		if (args.Name.StartsWith("DccComms,"))
		{
			return m_dccCommsAsm;
		}

		return null;
	}
}
