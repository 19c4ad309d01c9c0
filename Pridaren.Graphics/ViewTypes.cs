namespace Pridaren.Graphics
{
    /// <summary>The kinds of view a camera gives: a free perspective or one of the fixed orthographic views.</summary>
    public enum ViewTypes
    {
        Perspective,
        TopOrthographic,
        SideOrthographic,
        FrontOrthographic
    }
}
