namespace Pridaren.Graphics
{
    /// <summary>An object (a shader) that gives the render state its geometry is drawn with.</summary>
    public interface IRenderStateCreator
    {
        RenderState CreateRenderState();
    }
}
