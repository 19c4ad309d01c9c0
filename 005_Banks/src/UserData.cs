/*
 * Four 32-bit user values that can also be reached by index 0-3.
 */
using System;

namespace Banks
{
	public struct UserData
	{
		public UInt32 Data0;
		public UInt32 Data1;
		public UInt32 Data2;
		public UInt32 Data3;

		public UserData( UInt32 data0, UInt32 data1, UInt32 data2, UInt32 data3 )
		{
			Data0 = data0;
			Data1 = data1;
			Data2 = data2;
			Data3 = data3;
		}

		public UInt32 this[int index]
		{
			get
			{
				// An index outside 0-3 reads as 0.
				switch( index ) {
					case 0: return Data0;
					case 1: return Data1;
					case 2: return Data2;
					case 3: return Data3;
				}
				return 0;
			}
			set
			{
				// The setter ignores an index outside 0-3; because this is a struct, it changes
				// only the copy it is called on.
				switch( index ) {
					case 0: Data0 = value; break;
					case 1: Data1 = value; break;
					case 2: Data2 = value; break;
					case 3: Data3 = value; break;
				}
			}
		}
	}
}
