namespace Pridaren.Graphics
{
    /// <summary>The mouse and key bindings that drive the camera of a 3D view.</summary>
    public enum ControlSchemes
    {
        Maya,
        MayaLaptop,
        Max
    }
}
