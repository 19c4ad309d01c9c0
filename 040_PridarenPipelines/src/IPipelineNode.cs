using Pridaren.Dom;

namespace Pridaren.Pipelines
{
    /// <summary>A step of a pipeline</summary>
    public interface IPipelineNode
    {
        /// <summary>Gets or sets the node's name</summary>
        string Name { get; set; }

        /// <summary>Gets the pipeline the node is in</summary>
        Pipeline Pipeline { get; }

        /// <summary>Runs the step on the repository (collection 0: the pipeline, collection 1: the data)</summary>
        void Do(DomRepository repository);
    }
}
