namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// A connection from an output pin of one element to an input pin of another</summary>
    public interface IWire : ICircuitObject
    {
        IElement OutputElement { get; set; }

        IPin OutputPin { get; set; }

        IElement InputElement { get; set; }

        IPin InputPin { get; set; }

        string Label { get; set; }
    }
}
