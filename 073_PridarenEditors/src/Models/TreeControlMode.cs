using System;

namespace Pridaren.Editors.Models
{
    /// <summary>How a tree control binds to its adaptor; flags combine.</summary>
    [Flags]
    public enum TreeControlMode
    {
        Picker = 0,
        Multiselect = 1,
        StartDragAndDrop = 2,
        AllowLabelEdit = 4,
        HideRoot = 8,
        ExpandAll = 16,
        ShowIndicators = 32,
        SuppressAutoExpand = 64,
        GroupStyle = 128,
        Editable = Multiselect | StartDragAndDrop | AllowLabelEdit,
    }
}
