namespace Pridaren.Games.Editors
{
    /// <summary>
    /// A manipulator that an object type brings for itself (such as the insert-point manipulator of
    /// linears); the design view's Custom command attaches the one each selected object has.
    /// </summary>
    public interface ICustomManipulator : IEditorManipulator
    {
    }
}
