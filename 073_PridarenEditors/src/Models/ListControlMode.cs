using System;

namespace Pridaren.Editors.Models
{
    /// <summary>How a list control binds to its adaptor; flags combine.</summary>
    [Flags]
    public enum ListControlMode
    {
        Picker = 0,
        Multiselect = 1,
        StartDragAndDrop = 2,
        AllowLabelEdit = 4,
    }
}
