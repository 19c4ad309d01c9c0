using System;
using System.Collections.Generic;

namespace Pridaren.Pipelines.MemoryImage
{
    /// <summary>
    /// Orders fields for layout. Fields with the same storage are ordered by type, largest first,
    /// then by name. Mixed storage is handled by the rules further down.
    /// </summary>
    public class MemoryImageFieldComparer : IComparer<MemoryImageField>
    {
        /// <summary>
        /// Order gives precedence, from the largest scalar to the smallest. A type missing from
        /// this list makes IndexOf throw.
        /// </summary>
        private static readonly MemoryImageFieldType[] s_fieldSizes =
        {
            MemoryImageFieldType.Double,
            MemoryImageFieldType.Reference,
            MemoryImageFieldType.String,
            MemoryImageFieldType.Int,
            MemoryImageFieldType.Float,
            MemoryImageFieldType.Short,
            MemoryImageFieldType.Bool,
            MemoryImageFieldType.Byte
        }; 

        private static int IndexOf(MemoryImageFieldType type, MemoryImageFieldType[] array)
        {
            for (int i = 0; i < array.Length; ++i)
            {
                if (type == array[i]) return i;
            }
            throw new InvalidOperationException("Unknown MemoryImageFieldType \"" + type + "\"");
        }

        /// <summary>
        /// Compares two MemoryImageFields so that array fields go first, fields of the same storage
        /// further sorted by their type size, descending.
        /// </summary>
        /// <param name="x">One field.</param>
        /// <param name="y">Another field.</param>
        /// <returns>
        /// Returns an integer &lt; 0 if <paramref name="x"/> &lt; <paramref name="y"/>,
        /// 0 if <paramref name="x"/> == <paramref name="y"/>, or
        /// an integer &gt; 0 if <paramref name="x"/> &gt; <paramref name="y"/> .
        /// </returns>
        public int Compare(MemoryImageField x, MemoryImageField y)
        {
            if (x == y) return 0;

            if (x.Storage == y.Storage)
            {
                // x and y are of the same storage, so go by their field type's size.
                // Break ties alphabetically.
                int xIndex = IndexOf(x.Type, s_fieldSizes);
                int yIndex = IndexOf(y.Type, s_fieldSizes);

                if (xIndex < yIndex) return -1;
                if (xIndex > yIndex) return 1;

                // Names settle ties. Two distinct fields with the same storage, type and name
                // throw, because no deterministic order exists for them.
                int c = String.Compare(x.Name, y.Name);
                if (c == 0)
                {
                    throw new ArgumentException("Parameters x and y are of the same type, name, and storage.  No stable sort is possible.");
                }
                return c;
            }

            bool yIsSpecialInPlaceArray = (Equals(x.Storage, StorageType.Normal) && Equals(y.Storage, StorageType.InPlaceArray))
                || (Equals(y.Storage, StorageType.Normal) && Equals(x.Storage, StorageType.InPlaceArray));
            bool yIsSpecialExternalArray = (Equals(x.Storage, StorageType.Normal) && Equals(y.Storage, StorageType.ExternalArray))
                || (Equals(y.Storage, StorageType.Normal) && Equals(x.Storage, StorageType.ExternalArray));

            // When one field is Normal and the other is an array, a Normal Double goes first.
            // Otherwise the array goes first.
            if (yIsSpecialInPlaceArray || yIsSpecialExternalArray)
            {
                if (Equals(x.Storage, StorageType.Normal) && Equals(x.Type, MemoryImageFieldType.Double)) return -1;
                if (Equals(y.Storage, StorageType.Normal) && Equals(y.Type, MemoryImageFieldType.Double)) return 1;
                if (!Equals(x.Storage, StorageType.Normal)) return -1;
                return 1;
            }
            else if (Equals(x.Storage, StorageType.InPlaceArray))
                return -1;
            return 1;
        }
    }
}
