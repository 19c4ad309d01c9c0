using System.Collections.Generic;

namespace ExportConfigRunner
{
    /// <summary>
    /// List helpers for any element type.
    /// </summary>
    public static class TUtils<T>
    {
        public static bool IsInList(IEnumerable<T> list, T item)
        {
            foreach (T entry in list)
            {
                if (EqualityComparer<T>.Default.Equals(entry, item))
                    return true;
            }
            return false;
        }

        /// <summary>Adds every item of the second list to the end of the first.</summary>
        public static void Append(List<T> list, IEnumerable<T> items)
        {
            list.AddRange(items);
        }

        /// <summary>A copy of the list keeping only the first of each repeated item.</summary>
        public static List<T> GetRemovedDuplicates(List<T> list)
        {
            List<T> result = new List<T>();
            foreach (T item in list)
            {
                if (!result.Contains(item))
                    result.Add(item);
            }
            return result;
        }
    }
}
