/*
 * Bit flags choosing whether a box, a caption and a pivot are shown.
 */
using System;

namespace Pridaren.Games.Viewers
{
    [Flags]
    public enum DisplayFlags
    {
        Box = 1,
        Caption = 2,
        Pivot = 4
    } 
}
