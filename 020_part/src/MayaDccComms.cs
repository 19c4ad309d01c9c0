/*
 * Exposes IDccComms as a MarshalByRefObject that forwards to Module1: Call passes straight
 * through, while CallAsync copies the function name into an ANSI buffer and frees it and every
 * argument entry after the native call.
 */
using System;

using DccComms;
using Microsoft.VisualC;
using System.Runtime.InteropServices;

public class MayaDccComms : MarshalByRefObject, IDccComms
{
	public object Call(string _func, object[] _args)
	{
		return Module1.Mixed_Call(_func, _args);
	}

	public void CallAsync(string _func, object[] _args)
	{
		IntPtr n1 = Marshal.StringToHGlobalAnsi(_func);
		int _argc = _args.Length;
		unsafe
		{
			sbyte** _argv = Module1.cx(_args);
			Module1.CallAsync((sbyte*)n1.ToPointer(), _argc, _argv);
			Marshal.FreeHGlobal(n1);

			for (int i = 0; i < _argc; ++i)
			{
				Marshal.FreeHGlobal(new IntPtr(_argv[i]));
			}
			Module1.du(_argv);
		}
	}
}
