using System.Diagnostics;

namespace PipelineLib
{
    /// <summary>
    /// Told of a pipeline's progress as it runs; every method does nothing unless overridden.
    /// </summary>
    public abstract class PipelineProgressListener
    {
        public virtual void OnBatchProgress(int index, int count) { }

        public virtual void OnPipelineProgress(int index, int count) { }

        /// <summary>Returns false to skip the task.</summary>
        public virtual bool OnExecuteTask(Process proc, string group) { return true; }

        public virtual void OnExecutedTask(Process proc, string group) { }

        public virtual void OnProcessOutput(object sender, DataReceivedEventArgs e) { }
    }
}
