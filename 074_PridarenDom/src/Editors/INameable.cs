namespace Pridaren.Dom.Editors
{
    /// <summary>An object with a name that the editors show and rename</summary>
    public interface INameable
    {
        /// <summary>Gets or sets the name</summary>
        string Name { get; set; }
    }
}
