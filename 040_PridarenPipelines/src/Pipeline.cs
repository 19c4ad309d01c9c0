using System.Collections.Generic;
using Pridaren.Dom;

namespace Pridaren.Pipelines
{
    /// <summary>
    /// A pipeline document's root: its nodes run in order on a repository whose first collection
    /// is the pipeline document and whose second is the data they work on. The callers register
    /// the interfaces (DomInterfaceRegistry.RegisterInterface&lt;Pipeline&gt;() and one per node class)
    /// after loading schemas/pipelines.xsd.</summary>
    public class Pipeline : DomObjectInterface
    {
        [DomComplexType("pipelineType", "pipelines")]
        internal static DomComplexType Type = null;

        [DomMetaElement("node", "pipelineType", "pipelines")]
        internal static DomMetaElement NodeElement = null;

        /// <summary>Gets the nodes, in document order</summary>
        public IEnumerable<IPipelineNode> Nodes
        {
            get
            {
                foreach (DomObject node in InternalObject.GetChildren(NodeElement))
                {
                    IPipelineNode pipelineNode = node.CreateInterface<IPipelineNode>();
                    if (pipelineNode != null)
                        yield return pipelineNode;
                }
            }
        }

        /// <summary>Runs every node on the repository</summary>
        public void Do(DomRepository repository)
        {
            foreach (IPipelineNode node in Nodes)
                node.Do(repository);
        }
    }
}
