// Stand-in for the option enums of the Crownwood DotNetMagic tree control (a commercial control
// suite that no registry serves); only the values the project uses are named.
namespace Crownwood.DotNetMagic.Controls
{
    public enum SelectMode { Single, Multiple }

    public enum VerticalGranularity { Pixel, Node }

    public enum LineBoxVisibility { Nowhere, Everywhere, OnlyBelowRoot }

    public enum Indicators { None, AtLeft, AtRight }

    public enum NodeCheckStates { None, TwoStateCheck }

    [System.Flags]
    public enum TreeControlStyles { StandardThemed = 0, Group = 4, GroupOfficeLight = 8 }
}
