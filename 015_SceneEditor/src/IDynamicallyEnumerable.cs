/*
 * Contract for returning a string list for a named attribute on request.
 */
namespace SceneEditor
{
    internal interface IDynamicallyEnumerable
    {
        string[] GetAttributeEnum(string attr);
    }
}
