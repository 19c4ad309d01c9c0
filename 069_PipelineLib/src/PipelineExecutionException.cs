using System;

namespace PipelineLib
{
    /// <summary>Ends a pipeline run: a task failed, couldn't start, or the run was cancelled.</summary>
    public class PipelineExecutionException : Exception
    {
        public PipelineExecutionException(string message) : base(message)
        {
        }
    }
}
