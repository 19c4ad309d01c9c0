using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
    /// <summary>A folder whose objects can be referenced (instanced) from elsewhere, as a folder reference does.</summary>
    public interface IInstanceFolder : IDomObjectInterface
    {
    }
}
