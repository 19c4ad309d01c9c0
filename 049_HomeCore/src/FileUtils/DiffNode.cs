/*
 * Declares an internal class with no fields, methods or behavior.
 */
namespace Home.Core.FileUtils
{
    class DiffNode
    {
    }
}
