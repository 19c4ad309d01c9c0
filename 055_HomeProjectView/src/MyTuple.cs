namespace Home.Project.View
{
    /// <summary>
    /// One file compared against a package: its bytes on disk, its path on disk (lower case) and
    /// the path of the copy extracted from the package.
    /// </summary>
    public class MyTuple
    {
        public byte[] bytes;
        public string FullPath;
        public string ExtractedPath;
    }
}
