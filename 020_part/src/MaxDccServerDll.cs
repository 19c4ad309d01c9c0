/*
 * Provides an IDccComms implementation whose two methods pass a function name and argument array
 * unchanged to Module1, plus a set of fixed-size opaque value types marked as native C++ classes.
 * Calls reach Module1 only through MaxDccComms, and the structs hold no managed logic.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Security;
using Microsoft.VisualC;
using DccComms;
using System.Runtime.Remoting;


    public class MaxDccComms : IDccComms
    {
        /// <summary>
        /// Returns whatever Module1.Mixed_Call yields, without converting or checking func or args;
        /// because it is virtual, a subclass can override it.
        /// </summary>
        public virtual object Call(string func, object[] args)
        {
            return Module1.Mixed_Call(func, args);
        }

        /// <summary>
        /// Unlike Call, this returns nothing, so any result from Module1.Mixed_CallAsync is not
        /// visible to the caller.
        /// </summary>
        public virtual void CallAsync(string func, object[] args)
        {
            Module1.Mixed_CallAsync(func, args);
        }
    }

    /// <summary>
    /// StructLayout Size fixes this struct at 32 bytes, and the single long field only sets its
    /// alignment. The remaining structs follow the same pattern with sizes of 8, 16 or 88.
    /// </summary>
    [MiscellaneousBits(65), NativeCppClass, DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=32)]
    internal struct MaxScriptCallData
    {
        private long data;
    }
    [DebugInfoInPDB, MiscellaneousBits(64), StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct Class_ID
    {
        private int data;
    }
    [DebugInfoInPDB, MiscellaneousBits(64), StructLayout(LayoutKind.Sequential, Size=16), NativeCppClass]
    internal struct FPValue
    {
        private long data;
    }
    [MiscellaneousBits(64), StructLayout(LayoutKind.Sequential, Size=88), NativeCppClass, DebugInfoInPDB]
    internal struct BooleanClass
    {
        private long data;
    }
    [StructLayout(LayoutKind.Sequential, Size=8), DebugInfoInPDB, NativeCppClass, MiscellaneousBits(64)]
    internal struct MAXScriptException
    {
        private long data;
    }
    [DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=88), NativeCppClass, MiscellaneousBits(64)]
    internal struct EmptyClass
    {
        private long data;
    }
    [DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=88), MiscellaneousBits(64), NativeCppClass]
    internal struct OkClass
    {
        private long data;
    }
    [NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=88)]
    internal struct StringClass
    {
        private long data;
    }
    [MiscellaneousBits(64), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=88), NativeCppClass]
    internal struct UndefinedClass
    {
        private long data;
    }
    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64), StructLayout(LayoutKind.Sequential, Size=88)]
    internal struct UnsuppliedClass
    {
        private long data;
    }
