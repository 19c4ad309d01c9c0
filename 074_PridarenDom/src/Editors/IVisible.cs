namespace Pridaren.Dom.Editors
{
    /// <summary>An object that can be shown or hidden in views</summary>
    public interface IVisible
    {
        /// <summary>Gets or sets whether the object is shown</summary>
        bool Visible { get; set; }
    }
}
