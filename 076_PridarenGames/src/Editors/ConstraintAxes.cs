/*
 * Bit flags selecting any mix of the X, Y and Z axes.
 */
using System;

namespace Pridaren.Games.Editors
{
    [Flags]
    public enum ConstraintAxes
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4,
    }
}
