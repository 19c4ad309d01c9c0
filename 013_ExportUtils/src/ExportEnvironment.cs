namespace ExportUtils
{
    /// <summary>
    /// The paths of the source file that the export, build and thumbnail generation work on.
    /// </summary>
    public class ExportEnvironment
    {
        string _projectRoot, _sourceRel, _sourceFile, _sourceExt;

        public string ProjectRoot { get { return _projectRoot; } set { _projectRoot = value; } }
        public string SourceRel { get { return _sourceRel; } set { _sourceRel = value; } }
        public string SourceFile { get { return _sourceFile; } set { _sourceFile = value; } }
        public string SourceExt { get { return _sourceExt; } set { _sourceExt = value; } }
    }

}
