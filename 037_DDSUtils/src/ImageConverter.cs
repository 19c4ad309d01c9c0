namespace DDSUtils
{
    /// <summary>
    /// Holds no state or members, so constructing it has no effect on its own.
    /// </summary>
    public class ImageConverter
    {
        public ImageConverter()
        {
        }
    }
}
