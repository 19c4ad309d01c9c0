namespace Pridaren.Graphics
{
    /// <summary>
    /// The older names of the render flags: the base flags that an object's "displayFlags"
    /// attribute holds (the box bit is the first, as in the games' DisplayFlags) and the render
    /// modes under their first names.
    /// </summary>
    public static class RenderFlags
    {
        public enum BaseRenderFlag
        {
            RenderBoundingBox = 1
        }

        public const RenderMode SolidColor = RenderMode.SolidColor;
    }
}
