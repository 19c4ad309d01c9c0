using System.IO;
using Home.Core;

namespace PipelineLib
{
    /// <summary>
    /// The process-wide pipeline services: the pipelines of the tools' Pipeline/Pipeline.xml and
    /// the log.
    /// </summary>
    public static class Services
    {
        private static PipelineServices s_pipelineServices;
        private static PipelineLog s_log;

        public static PipelineServices GetPipelineServices()
        {
            if (s_pipelineServices == null)
            {
                Home.Core.FileUtils.Primer.Initialise();
                CommandManager manager = new CommandManager();
                manager.Load(Path.Combine(PathUtils.GetToolsRoot(), "Pipeline", "Pipeline.xml"));
                s_pipelineServices = new PipelineServices(manager);
            }
            return s_pipelineServices;
        }

        public static PipelineLog GetPipelineLog()
        {
            if (s_log == null)
                s_log = new PipelineLog();
            return s_log;
        }
    }

    /// <summary>
    /// Finds pipelines by name and gives a resolver holding the pipeline file's aliases.
    /// </summary>
    public class PipelineServices
    {
        private readonly CommandManager m_manager;

        public PipelineServices(CommandManager manager)
        {
            m_manager = manager;
        }

        public Pipeline GetPipeline(string name)
        {
            return m_manager.GetPipeline(name);
        }

        public StringResolver GetStringResolver()
        {
            return m_manager.GetStringResolver();
        }
    }
}
