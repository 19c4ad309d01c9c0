// Plain stand-in for the modelling program's native calls that the DCC plug-in (020_part) forwards
// to (the global functions of its mixed-mode assembly): it records each call with its arguments
// in Calls and on the output, and answers no call with a value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

public static unsafe class Module1
{
    public static readonly List<string> Calls = new List<string>();

    public static object Mixed_Call(string func, object[] args)
    {
        Record(func, args.Select(a => a == null ? "null" : a.ToString()));
        return null;
    }

    public static void Mixed_CallAsync(string func, object[] args)
    {
        Record(func, args.Select(a => a == null ? "null" : a.ToString()));
    }

    /// <summary>The arguments as native ANSI strings; the caller frees each string, then the array with du.</summary>
    public static sbyte** cx(object[] args)
    {
        sbyte** argv = (sbyte**)Marshal.AllocHGlobal(IntPtr.Size * Math.Max(1, args.Length)).ToPointer();
        for (int i = 0; i < args.Length; i++)
            argv[i] = (sbyte*)Marshal.StringToHGlobalAnsi(args[i] == null ? "" : args[i].ToString()).ToPointer();
        return argv;
    }

    public static void du(sbyte** argv)
    {
        Marshal.FreeHGlobal(new IntPtr(argv));
    }

    public static void CallAsync(sbyte* func, int argc, sbyte** argv)
    {
        string[] args = new string[argc];
        for (int i = 0; i < argc; i++)
            args[i] = new string(argv[i]);
        Record(new string(func), args);
    }

    private static void Record(string func, IEnumerable<string> args)
    {
        string line = func + "(" + string.Join(", ", args) + ")";
        lock (Calls) Calls.Add(line);
        Console.WriteLine(line);
    }
}
