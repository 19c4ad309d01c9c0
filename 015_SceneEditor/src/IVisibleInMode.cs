/*
 * Exposes a DOM object's VisibleInMode setting as a readable, writable string.
 */
using Pridaren.Dom;
namespace SceneEditor
{
    public interface IVisibleInMode : IDomObjectInterface
    {
        string VisibleInMode { get; set; }
    }
}
