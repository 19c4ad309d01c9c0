/*
 * Base pipeline step backed by a DOM object: Name reads and writes its "name" attribute, Pipeline
 * wraps its parent object, and subclasses override Do to do their work.
 */
using System;
using Pridaren.Dom;

namespace Pridaren.Pipelines
{
    public class PipelineNode : DomObjectInterface, IPipelineNode
    {
        [DomComplexType("pipelineNodeType", "pipelines")]
        public static DomComplexType Type = null;

        #region IPipelineNode implementation

        public string Name
        {
            get { return InternalObject.GetAttribute("name") as string; }
            set { InternalObject.SetAttribute("name", value); }
        }

        public Pipeline Pipeline
        {
            get
            {
                return InternalObject.Parent.CreateInterface<Pipeline>();
            }
        }

        /// <summary>
        /// The base step leaves the repository untouched.
        /// </summary>
        public virtual void Do(DomRepository repository) { }
        #endregion
    }
}
