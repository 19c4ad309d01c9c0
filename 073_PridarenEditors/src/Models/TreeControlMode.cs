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

        // Names other listers use for the same modes.
        HandlesDrag = StartDragAndDrop,
        AllowDrag = StartDragAndDrop,
        HandlesLabelEdit = AllowLabelEdit,
        AllowEditing = AllowLabelEdit,
        HandlesMultiSelect = Multiselect,
        AllowMultiSelect = Multiselect,
        Indicator = ShowIndicators,
        // the adaptor's status indicators are shown in place of the control's own
        SuppressStatusIndicator = ShowIndicators,
        // What the tree control always does: labels, icons, the hierarchy, references and files
        // as the adaptor resolves them, focus, hot tracking and mouse selection.
        Label = 0,
        Image = 0,
        ShowIcons = 0,
        ShowHierarchy = 0,
        ResolveReferences = 0,
        ResolveFiles = 0,
        HandlesFocus = 0,
        HandlesHotTrack = 0,
        HandlesMouseSelection = 0,
        HandlesMouseToggle = 0,
        HandlesSelection = 0,
    }
}
