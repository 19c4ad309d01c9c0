// Stands in for the CruiseControl.NET build server's interfaces that its plug-ins are handed: a task
// runs with the result of the integration (build) that triggered it. The server itself is not here.
namespace ThoughtWorks.CruiseControl.Remote
{
    public enum IntegrationStatus
    {
        Success,
        Failure
    }

    /// <summary>Why the build ran.</summary>
    public enum BuildCondition
    {
        NoBuild,
        IfModificationExists,
        ForceBuild
    }
}

namespace ThoughtWorks.CruiseControl.Core
{
    using ThoughtWorks.CruiseControl.Remote;

    public interface IIntegrationResult
    {
        IntegrationStatus Status { get; }
        BuildCondition BuildCondition { get; }
        /// <summary>True when this build succeeded after a failed one.</summary>
        bool Fixed { get; }
        string Label { get; }
    }

    public interface ITask
    {
        void Run(IIntegrationResult result);
    }
}
