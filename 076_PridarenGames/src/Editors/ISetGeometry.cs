/*
 * Contract for objects whose geometry DOM object can be set and read back.
 */
using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
    public interface ISetGeometry
    {
        void SetGeometry(DomObject geometry);
        DomObject GetGeometry();
    }
}
