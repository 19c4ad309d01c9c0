// Stand-in for Sce.Atf.IAnnotatedParams of the Authoring Tools Framework (outside code that no
// registry serves): property editors and converters named in schema annotations take their
// parameters through it.
namespace Sce.Atf
{
    /// <summary>An editor or converter that takes parameters from a schema annotation</summary>
    public interface IAnnotatedParams
    {
        /// <summary>Sets the parameters, in the order the annotation gives them</summary>
        void Initialize(string[] parameters);
    }
}
