/*
 * Contract for a plug-in that offers pick modes and, for each mode, the types that can and cannot
 * be picked.
 */
using System;
using System.Collections.Generic;

namespace Pridaren.Games.Editors
{
    public interface IPickModePlugin
    {        
        object[] PickModes { get; }
        ICollection<Type> GetPickableTypes(object pickMode);
        ICollection<Type> GetNonPickableTypes(object pickMode);
    }
}
