/*
 * Converts structs to and from their marshalled byte layout and writes that layout to a stream,
 * optionally after passing the value through Swapper.SwapFields.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using Pridaren.Pipelines;

namespace Banks
{
	public static class MarshalUtil
	{
		public unsafe static byte[] ToArray( ValueType value )
		{
			int size = Marshal.SizeOf( value );
			byte[] buffer = new byte[size];
			// Pins the buffer so the garbage collector can't move it while StructureToPtr writes
			// into it.
			fixed( byte* pBuffer = &buffer[0] ) {
				Marshal.StructureToPtr( value, new IntPtr( pBuffer ), false );
			}
			return buffer;
		}

		public unsafe static object FromArray( byte[] buf, Type type )
		{
			fixed( byte* pb = buf ) {
				return Marshal.PtrToStructure( new IntPtr( pb ), type );
			}
		}

		public static void Write( Stream stream, ValueType value )
		{
			byte[] data = ToArray( value );
			stream.Write( data, 0, data.Length );
		}

		public static void Write( Stream stream, ValueType value, bool swap )
		{
			if( swap ) {
				value = Swapper.SwapFields( value );
			}
			Write( stream, value );
		}
	}
}
