/*
 * Kinds of facade panel that FacadeFactory is asked to build for each entry of a FacadeInfo group.
 */
using System;

namespace Home.Object.Controls.FacadeTable
{
    public enum FacadeType
    {
        Summary,
        Header,
        Furniture,
        Clothing,
        Materials,
        ClothingModel,
        Localisation
    }
}
