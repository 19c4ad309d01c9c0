namespace Pridaren.Dom.Editors
{
	/// <summary>
	/// An abstract class to define how a value should be transformed
	/// from the native format to user format, and vice-versa.
	/// </summary>
	public abstract class DomPropertyTransform
	{
		/// <summary>
		/// Transform the value from native format to user format.
		/// </summary>
		/// <param name="value">Native value of property</param>
		/// <returns>Value in user format.</returns>
		public abstract object TransformToUserValue(object value);
		/// <summary>
		/// Transform the value from user format to native format.
		/// </summary>
		/// <param name="value">Value in user format.</param>
		/// <returns>Native value of property.</returns>
		public abstract object TransformFromUserValue(object value);
	}
}
