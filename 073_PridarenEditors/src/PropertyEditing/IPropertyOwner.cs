namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>
    /// An object that owns properties that can be modified by users.
    /// </summary>
    public interface IPropertyOwner
    {
        /// <summary>
        /// Gets or sets a property by its name. What happens for an unknown name is up to the class
        /// that implements this.
        /// </summary>
        object GetProperty(string propertyName);
        void SetProperty(string propertyName, object value);
    }
}
