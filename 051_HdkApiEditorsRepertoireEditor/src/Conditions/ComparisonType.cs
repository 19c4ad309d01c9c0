using System.ComponentModel.Composition;

	
namespace HdkApi.Editors.RepertoireEditor.Conditions
{
    /// <summary>
    /// Mirror of the native RepertoireCondition.ComparisonType enum.
    /// Placed within the Conditions namespace to reflect the same path as the native object.
    /// </summary>
    public enum ComparisonType
    {
        /// <summary>
        /// Members take implicit values 0 through 5 in declaration order, so reordering or
        /// inserting changes every later value.
        /// </summary>
        Equal,
        Not_Equal,
        Less_Than,
        Less_Than_Or_Equal_To,
        Greater_Than,
        Greater_Than_Or_Equal_To
    }
}
