using Pridaren.Dom;
namespace SceneEditor
{
    /// <summary>
    /// Objects that can be referenced and imported by scenes
    /// </summary>
    public interface IImportable
    {
        /// <summary>
        /// The custom data passed in describes what the scene imports into this object.
        /// </summary>
        void Import(DomObject customData);
    }
}
