namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// The names of the viewers' command images: each is the name of an image embedded in this
    /// assembly (the image service finds it by that name).
    /// </summary>
    public static class Resources
    {
        public const string HideImage = ViewerIcon.Hide;
        public const string ShowImage = ViewerIcon.ResourcePath + "show.png";
        public const string ShowAllImage = ViewerIcon.ShowAll;
        public const string IsolateImage = ViewerIcon.Isolate;
    }
}
