namespace Pridaren.Games.Editors
{
    /// <summary>
    /// The names of the editors' command and view images: each is the name of an image embedded
    /// in this assembly (the image service finds it by that name).
    /// </summary>
    public static class Resources
    {
        public const string CubesImage = EditorIcon.Cubes;
        public const string TranslateImage = EditorIcon.Translate;
        public const string RotateImage = EditorIcon.Rotate;
        public const string ScaleImage = EditorIcon.Scale;
        public const string TranslatePivotImage = EditorIcon.TranslatePivot;
        public const string GridImage = EditorIcon.Grid;
        public const string VertexSnapImage = EditorIcon.VertexSnap;
        public const string RotateOnSnapImage = EditorIcon.ResourcePath + "rotateOnSnap.png";
        public const string SingleViewImage = EditorIcon.SingleView;
        public const string QuadViewImage = EditorIcon.QuadView;
        public const string HorizSplitViewImage = EditorIcon.HorizSplitView;
        public const string VertSplitViewImage = EditorIcon.VertSplitView;
        public const string EditLinearImage = EditorIcon.EditLinear;
        public const string EditTangentImage = EditorIcon.EditTangent;
        public const string BookmarkImage = EditorIcon.ResourcePath + "bookmark.png";
        public const string Centroid = EditorIcon.ResourcePath + "centroid.png";
    }
}
