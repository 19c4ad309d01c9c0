// Stand-in for an option enum of the Crownwood DotNetMagic tree control (a commercial control suite
// that no registry serves); only the values the project uses are named.
namespace Crownwood.DotNetMagic.Controls
{
    public enum NodeCheckStates { None, TwoStateCheck }
}
