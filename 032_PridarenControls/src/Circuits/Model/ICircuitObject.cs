namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// An object of a circuit that can be selected: an element or a wire</summary>
    public interface ICircuitObject
    {
    }
}
