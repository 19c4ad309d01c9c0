using System;
using System.Collections.Generic;
using Pridaren.Dom;

namespace Pridaren.Pipelines.MemoryImage
{
    /// <summary>
    /// Lays out the complex types of a loaded schema's target namespace ("namespace") as memory
    /// image records: each attribute and child element of a type (its own, not inherited) is a
    /// field, typed by its .NET value type (see MemoryImageFieldTypeMap); a list of fixed length is
    /// an in-place array, other lists and repeated children are external arrays, child objects and
    /// URIs are references. Fields are ordered by MemoryImageFieldComparer (largest first).</summary>
    public class SchemaToMemoryImageNode : PipelineNode
    {
        [DomComplexType("schemaToMemoryImageNodeType", "pipelines")]
        internal static DomComplexType Type = null;
        [DomMetaAttribute("namespace", "schemaToMemoryImageNodeType", "pipelines")]
        internal static DomMetaAttribute NamespaceAttribute = null;

        /// <summary>Gets the record layouts of the schema's types (made on first use)</summary>
        public Dictionary<DomComplexType, MemoryImageType> MemoryImageTypes
        {
            get
            {
                if (m_memoryImageTypes == null)
                    m_memoryImageTypes = CreateMemoryImageTypes((string)InternalObject.GetAttribute(NamespaceAttribute));
                return m_memoryImageTypes;
            }
        }

        public override void Do(DomRepository repository)
        {
            m_memoryImageTypes = CreateMemoryImageTypes((string)InternalObject.GetAttribute(NamespaceAttribute));
        }

        private static Dictionary<DomComplexType, MemoryImageType> CreateMemoryImageTypes(string ns)
        {
            var types = new Dictionary<DomComplexType, MemoryImageType>();
            foreach (DomComplexType type in DomSchemaRegistry.GetComplexTypes())
            {
                // types holding a simple value are values of their elements, not records
                if (type.Name.Namespace != ns || type.ValueType != null)
                    continue;
                DomComplexType baseType = type.BaseType;
                string parent = baseType != null && baseType != DomComplexType.BaseOfAllTypes && baseType.Name.Namespace == ns ? baseType.Name.Name : string.Empty;

                var fields = new List<MemoryImageField>();
                foreach (DomMetaAttribute attribute in type.Attributes)
                {
                    if (baseType == null || baseType.GetAttribute(attribute.Name) == null)
                        fields.Add(CreateValueField(attribute.Name, attribute.Type));
                }
                foreach (DomMetaElement element in type.Children)
                {
                    if (baseType != null && baseType.GetChild(element.Name) != null)
                        continue;
                    if (element.Type.ValueType != null)
                        fields.Add(CreateValueField(element.Name, element.Type.ValueType));
                    else if (element.MinOccurs != 1 || element.MaxOccurs != 1)
                        fields.Add(new MemoryImageField(element.Name, MemoryImageFieldType.Reference, StorageType.ExternalArray, 0, element.Type.Name.Name));
                    else
                        fields.Add(new MemoryImageField(element.Name, MemoryImageFieldType.Reference, StorageType.Normal, 0, element.Type.Name.Name));
                }
                fields.Sort(new MemoryImageFieldComparer());
                types.Add(type, new MemoryImageType(type.Name.Name, parent, fields.ToArray()));
            }
            return types;
        }

        private static MemoryImageField CreateValueField(string name, DomSimpleType type)
        {
            MemoryImageFieldType fieldType = MemoryImageFieldTypeMap.Convert(type.Type.Name);
            StorageType storage = StorageType.Normal;
            int size = 0;
            if (type.IsArray)
            {
                storage = type.Length == int.MaxValue ? StorageType.ExternalArray : StorageType.InPlaceArray;
                size = type.Length == int.MaxValue ? 0 : type.Length;
            }
            // a URI refers to an object of a type the schema doesn't say: the header names it by the URI's type
            string referenceType = fieldType == MemoryImageFieldType.Reference ? type.Name.Name : null;
            return new MemoryImageField(name, fieldType, storage, size, referenceType);
        }

        private Dictionary<DomComplexType, MemoryImageType> m_memoryImageTypes;
    }
}
