namespace Pridaren.Editors.PropertyEditing
{
    /// <summary>
    /// A property owner that reports property changes to an IPropertyManager.
    /// </summary>
    /// <remarks>This can be used to ensure that anything that changes properties
    /// on such an object will get picked up by a custom undo/redo system.</remarks>
    public interface IManagedPropertyOwner : IPropertyOwner
    {
        /// <summary>
        /// Sets the manager that should be told about property changes.
        /// </summary>
        void SetManager(IPropertyManager manager);
    }
}
