using System;

namespace PipelineLib
{
    /// <summary>
    /// A pipeline step as a run hands it to its listener, its strings resolved.
    /// </summary>
    [Serializable]
    public class Process : SingleProcess
    {
        /// <summary>The arguments as one command-line string.</summary>
        public string ConcatenatedArguments
        {
            get { return Arguments; }
        }
    }
}
