using System.Collections.Generic;
using Pridaren.Dom;

namespace Pridaren.Pipelines.MemoryImage
{
    /// <summary>The kind of a memory image field</summary>
    public enum MemoryImageFieldType
    {
        Bool,
        Byte,
        Short,
        Int,
        Float,
        Double,
        String,
        Reference,
    }

    /// <summary>How a field holds its value: in the record, as an array in the record, or as a count and a pointer to an array</summary>
    public enum StorageType
    {
        Normal,
        InPlaceArray,
        ExternalArray,
    }

    /// <summary>One field of a memory image record</summary>
    public class MemoryImageField
    {
        public MemoryImageField(string name, MemoryImageFieldType type, StorageType storage, int inPlaceArraySize, string referenceType)
        {
            Name = name;
            Type = type;
            Storage = storage;
            InPlaceArraySize = inPlaceArraySize;
            ReferenceType = referenceType;
        }

        public string Name { get; private set; }

        public MemoryImageFieldType Type { get; private set; }

        public StorageType Storage { get; private set; }

        /// <summary>Gets the number of items of an in-place array</summary>
        public int InPlaceArraySize { get; private set; }

        /// <summary>Gets the name of the record type a reference points to</summary>
        public string ReferenceType { get; private set; }
    }

    /// <summary>A record layout: its own fields, after those of its parent type</summary>
    public class MemoryImageType
    {
        public MemoryImageType(string name, string parentType, MemoryImageField[] fields)
        {
            Name = name;
            ParentType = parentType;
            Fields = fields;
        }

        public string Name { get; private set; }

        /// <summary>Gets the name of the parent type, or "" if none</summary>
        public string ParentType { get; private set; }

        public MemoryImageField[] Fields { get; private set; }
    }

    /// <summary>The record layouts of a schema's types</summary>
    public class MemoryImageTypeSet
    {
        public MemoryImageTypeSet(Dictionary<DomComplexType, MemoryImageType> dictionary)
        {
            Dictionary = dictionary;
        }

        /// <summary>Gets the layouts by Dom type</summary>
        public Dictionary<DomComplexType, MemoryImageType> Dictionary { get; private set; }

        /// <summary>Gets the layout with the given name, or null</summary>
        public MemoryImageType FindMemoryImageTypeByName(string name)
        {
            foreach (MemoryImageType type in Dictionary.Values)
            {
                if (type.Name == name)
                    return type;
            }
            return null;
        }
    }
}
