namespace Pridaren.Dom.Editors
{
    /// <summary>An object that can be a prototype: copies of it are placed in documents</summary>
    public interface IInstantiable : IDomObjectInterface
    {
    }
}
