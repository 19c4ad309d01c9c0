namespace PipelineLib
{
    /// <summary>
    /// The kinds of process step; a process's ProcessType holds one of these names.
    /// </summary>
    public static class ProcessType
    {
        public const string RUN = "Run";
        public const string CREATE_FILE = "CreateFile";
        public const string APPEND_FILE = "AppendFile";
        public const string DELETE_FILE = "DeleteFile";
        /// <summary>Runs the pipeline that the step's command names.</summary>
        public const string PIPELINE = "Pipeline";
    }
}
