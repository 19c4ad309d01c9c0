using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
    /// <summary>A placed copy of a prefab (its overrides of the prefab's values below it).</summary>
    public interface IPrefabInstance : IDomObjectInterface
    {
    }

    /// <summary>The values a prefab instance sets in place of its prefab's, one a sub-prefab.</summary>
    public interface IPrefabOverride : IDomObjectInterface
    {
    }
}
