using System.ComponentModel;
using System.Globalization;

namespace Helpers
{
	/// <summary>
	/// Converts the inner text of a value element to the value's type, reading numbers the
	/// invariant way.
	/// </summary>
	public static class TypeConverterHelper
	{
		public static T ConvertFromstring<T>( string text )
		{
			TypeConverter converter = TypeDescriptor.GetConverter( typeof( T ) );
			return (T)converter.ConvertFromString( null, CultureInfo.InvariantCulture, text );
		}
	}
}
