/*
 * Contract for objects that accept a material given as a DOM object.
 */
using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
    public interface ISetMaterial
    {
        void SetMaterial(DomObject material);
    }
}
