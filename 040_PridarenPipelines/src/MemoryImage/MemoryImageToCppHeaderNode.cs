/*
 * Writes a C/C++ header for the memory image types built by the pipeline's
 * SchemaToMemoryImageNode. Do finds that node in the repository's first collection and reads the
 * guard name, namespace list and output path from this node's attributes. CppHeaderFactory builds
 * the header text, which is then written to that path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pridaren.Dom;

namespace Pridaren.Pipelines.MemoryImage
{
    /// <summary>
    /// Meta-type to hold node that can write out C/C++ header bindings
    /// </summary>
    public class MemoryImageToCppHeaderNode : PipelineNode
    {
        /// <summary>
        /// Shared by the type and attribute registrations, so all three attributes bind to the same
        /// schema type.
        /// </summary>
        private const string s_nodeTypeName = "memoryImageToCppHeaderNodeType";

        /// <summary>
        /// DomComplexType read from a schema for serializing/deserializing SceComplexAttribute annotated classes
        /// </summary>
        [DomComplexType(s_nodeTypeName, "pipelines")]
        internal static DomComplexType Type = null;
        /// <summary>
        /// Detail - header file path
        /// </summary>
        [DomMetaAttribute("headerFilename", s_nodeTypeName, "pipelines")]
        internal static DomMetaAttribute HeaderFilenameAttribute = null;
        /// <summary>
        /// Detail - header internal guard name
        /// </summary>
        [DomMetaAttribute("headerGuardName", s_nodeTypeName, "pipelines")]
        internal static DomMetaAttribute HeaderGuardNameAttribute = null;
        /// <summary>
        /// Detail - header namespace
        /// </summary>
        [DomMetaAttribute("headerNamespaces", s_nodeTypeName, "pipelines")]
        internal static DomMetaAttribute HeaderNamespaceAttribute = null;

        public override void Do(DomRepository domRepository)
        {
            DomCollection collection = domRepository[0];
            Pipeline pipeline = collection.RootDomObject.CreateInterface<Pipeline>();
            // A missing pipeline throws, and so does a pipeline without a SchemaToMemoryImageNode;
            // the first such node found is used.
            if (pipeline == null) throw new InvalidOperationException("Repository doesn't contain pipeline.");

            SchemaToMemoryImageNode schemaToMemoryImageNode = null;
            foreach (IPipelineNode pipelineNode in pipeline.Nodes)
            {
                schemaToMemoryImageNode = pipelineNode as SchemaToMemoryImageNode;
                if (schemaToMemoryImageNode != null) break;
            }
            if (schemaToMemoryImageNode == null) throw new InvalidOperationException("Can't find SchemaToMemoryImageNode in pipeline.");

            string internalHeaderGuardName = (string)base.InternalObject.GetAttribute(HeaderGuardNameAttribute);
            IEnumerable<MemoryImageType> memoryImageTypes = schemaToMemoryImageNode.MemoryImageTypes.Values;
            MemoryImageTypeSet typeSet = new MemoryImageTypeSet(schemaToMemoryImageNode.MemoryImageTypes);

            string cppNamespacesString = (string)base.InternalObject.GetAttribute(HeaderNamespaceAttribute);
            // Namespaces are separated by ';' and empty parts are dropped, so "a;;b" gives two
            // namespaces.
            string[] cppNamespaces = cppNamespacesString.Split(new char[]{ ';' }, StringSplitOptions.RemoveEmptyEntries);
            string header = string.Empty;
            // An empty guard name selects the EmitHeader overload that takes no guard.
            if (internalHeaderGuardName.Length == 0)
            {
                header = CppHeaderFactory.EmitHeader(memoryImageTypes, cppNamespaces, typeSet);
            }
            else
            {
                header = CppHeaderFactory.EmitHeader(memoryImageTypes, cppNamespaces, internalHeaderGuardName, typeSet);
            }

            string path = (string)base.InternalObject.GetAttribute(HeaderFilenameAttribute);
            // FileMode.Create replaces any existing header file.
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                StreamWriter writer = new StreamWriter(stream);
                // AutoFlush pushes the text into the stream on each Write; the writer itself is
                // not disposed, so without AutoFlush buffered text could be lost when the stream
                // closes.
                writer.AutoFlush = true;
                writer.Write(header);
            }
        }
    }
}
