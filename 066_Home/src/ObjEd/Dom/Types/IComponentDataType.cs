using System.Drawing;

namespace Home.Object.Dom.Types
{
	/// <summary>
	/// Interface signifying special component data string.
	/// This is currently used by Color, EnumString, ResourceString, PlaneSizeString.
	/// </summary>
	public interface IComponentDataType
	{
		/// <summary>
		/// Get the data represented by this component data object
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		object GetData(IParentable parent);


		/// <summary>
		/// Prepare the data to be written
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		object PrepareData(object data);
	}
}
