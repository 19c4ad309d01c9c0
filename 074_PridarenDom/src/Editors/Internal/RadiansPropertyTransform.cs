/*
 * Converts angle values between radians (native) and degrees (user), scaling a float, double,
 * float[] or double[] by 180/pi or pi/180. Any other value passes through unchanged.
 */
using System;

namespace Pridaren.Dom.Editors.Internal
{
	/// <summary>
	/// Transform value from radians to degrees.
	/// </summary>
	public class RadiansPropertyTransform : DomPropertyTransform
	{
		/// <summary>
		/// Degrees = value * 180.0f / pi
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object TransformToUserValue(object value)
		{
			// Each branch tests the boxed runtime type, so other types and null fall through
			// untouched. Example: 3.14159f becomes about 180.0f.
			if (value is float)
				value = ((float)value) * (180.0f / (float)Math.PI);
			else if (value is double)
				value = ((double)value) * (180.0d / Math.PI);
			else if (value is float[])
			{
				// Writing results into a new array leaves the caller's array unmodified.
				float[] baseValue = value as float[];
				float[] newValue = new float[baseValue.Length];
				for (int i=0; i<baseValue.Length; ++i)
					newValue[i] = baseValue[i] * (180.0f / (float)Math.PI);
				value = newValue;
			}
			else if (value is double[])
			{
				double[] baseValue = value as double[];
				double[] newValue = new double[baseValue.Length];
				for (int i=0; i<baseValue.Length; ++i)
					newValue[i] = baseValue[i] * (180.0d / Math.PI);
				value = newValue;
			}
			return value;
		}

		/// <summary>
		/// Radians = value * pi / 180.0f
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object TransformFromUserValue(object value)
		{
			// This uses the inverse factor, so 90.0 becomes about 1.5708.
			if (value is float)
				value = ((float)value) * ((float)Math.PI / 180.0f);
			else if (value is double)
				value = ((double)value) * (Math.PI / 180.0d);
			else if (value is float[])
			{
				float[] baseValue = value as float[];
				float[] newValue = new float[baseValue.Length];
				for (int i=0; i<baseValue.Length; ++i)
					newValue[i] = baseValue[i] * ((float)Math.PI / 180.0f);
				value = newValue;
			}
			else if (value is double[])
			{
				double[] baseValue = value as double[];
				double[] newValue = new double[baseValue.Length];
				for (int i = 0; i < baseValue.Length; ++i)
					newValue[i] = baseValue[i] * (Math.PI / 180.0d);
				value = newValue;
			}
			return value;
		}
	}
}
