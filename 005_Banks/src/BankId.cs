/*
 * Packs up to four ASCII characters into one 32-bit id, with the first character in the highest
 * byte, and unpacks it for display; equality and hashing use only the number.
 */
using System;
using System.Text;

namespace Banks
{
	public struct BankId
	{
		private UInt32 m_id;

		public BankId( String s )
		{
			m_id = StringToUint( s );
		}

		public BankId( UInt32 id )
		{
			m_id = id;
		}

		public override string ToString()
		{
			return UintToString( m_id );
		}

		public UInt32 ToUInt()
		{
			return m_id;
		}

		public override bool Equals( object other )
		{
			return other is BankId && m_id == ( (BankId) other ).m_id;
		}

		public override int GetHashCode()
		{
			return m_id.GetHashCode();
		}

		// Static Methods

		public static bool operator ==( BankId x, BankId y )
		{
			return x.Equals( y );
		}

		public static bool operator !=( BankId x, BankId y )
		{
			return !x.Equals( y );
		}

		private static UInt32 StringToUint( String s )
		{
			uint i = 0;
			int pow = 24;
			// Each byte goes eight bits lower than the one before, so "AB" puts 'A' in bits 24-31
			// and 'B' in bits 16-23 and leaves the low bytes zero.
			foreach( byte b in Encoding.ASCII.GetBytes( s ) ) {
				i |= (uint) b << pow;
				pow -= 8;
			}
			return i;
		}

		private static string UintToString( UInt32 id )
		{
			String str = "";
			str += (char) ( ( id >> 24 ) & 0xFF );
			str += (char) ( ( id >> 16 ) & 0xFF );
			str += (char) ( ( id >> 8 ) & 0xFF );
			str += (char) ( ( id ) & 0xFF );
			// The zero bytes left by shorter strings are trimmed, so "AB" comes back as "AB".
			return str.Trim( new char[] { '\0' } );
		}
	}
}
