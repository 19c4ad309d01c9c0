/*
 * Bit flags naming which transform parts an operation touches; the last seven members are aliases
 * or unions of the eight single bits.
 */
using System;

namespace Pridaren.Games.Editors
{
	[Flags]
	public enum TransformationTypes
	{
		Translation           = 1 << 0, 
		Scale                 = 1 << 1, 
		Rotation              = 1 << 2, 
		ScalePivot            = 1 << 3, 
		ScalePivotTranslation = 1 << 4, 
		RotatePivot           = 1 << 5, 
		RotatePivotTranslation= 1 << 6, 
		UniformScale          = 1 << 7, 
		RotateLocal           = Rotation,
		Translate             = Translation,
		Rotate                = Rotation,
		FreeformRotational    = Rotation | RotatePivot | RotatePivotTranslation,
		TranslateAny          = Translation | ScalePivotTranslation | RotatePivotTranslation,
		Components            = Translation | Rotation | Scale,
		/// <summary>
		/// All sums to 127 and leaves out UniformScale (128); Components is 7.
		/// </summary>
		All                   = Components | ScalePivot | ScalePivotTranslation | RotatePivot | RotatePivotTranslation
	}
}
