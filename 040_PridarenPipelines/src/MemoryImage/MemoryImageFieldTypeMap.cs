/*
 * Maps a .NET type name, passed as a string, to the memory image field type used for sizing and
 * writing fields.
 */
using System;
namespace Pridaren.Pipelines.MemoryImage
{
    public static class MemoryImageFieldTypeMap
    {
        /// <summary>
        /// Null throws ArgumentNullException. Array names such as "Int32[]" map to their element
        /// type, "Float" is accepted beside "Single", and any unlisted name, such as a class name,
        /// maps to Reference.
        /// </summary>
        public static MemoryImageFieldType Convert(string dotNetType)
        {
            if (dotNetType == null) throw new ArgumentNullException("dotNetType");
            switch (dotNetType)
            {
                case "Int32":
                case "Int32[]":
                    return MemoryImageFieldType.Int;
                case "Boolean":
                case "Boolean[]":
                    return MemoryImageFieldType.Bool;
                case "Single":
                case "Single[]":
                    return MemoryImageFieldType.Float;
                case "Float":
                    return MemoryImageFieldType.Float;
                case "Double":
                case "Double[]":
                    return MemoryImageFieldType.Double;
                case "String":
                    return MemoryImageFieldType.String;
                case "Int16":
                case "Int16[]":
                    return MemoryImageFieldType.Short;
                case "Byte":
                case "Byte[]":
                    return MemoryImageFieldType.Byte;
                default:
                    return MemoryImageFieldType.Reference;
            }
        }
    }
}
