using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pridaren.Collections
{
    /// <summary>
    /// An immutable sequence of items from a root down to a last item. Two paths are equal when
    /// they hold equal items in the same order.
    /// </summary>
    public class Path<T> : ReadOnlyCollection<T>
    {
        public Path(IEnumerable<T> items) : base(new List<T>(items)) { }

        public Path(T item) : base(new List<T> { item }) { }

        /// <summary>The path extended by one item below its last.</summary>
        public static Path<T> operator +(Path<T> path, T item)
        {
            var items = new List<T>(path);
            items.Add(item);
            return new Path<T>(items);
        }

        public T First { get { return this[0]; } }

        public T Last { get { return this[Count - 1]; } }

        /// <summary>Returns the same path with each item cast to U.</summary>
        public Path<U> Convert<U>()
        {
            var items = new List<U>(Count);
            foreach (T item in this)
                items.Add((U)(object)item);
            return new Path<U>(items);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Path<T>;
            if (other == null || other.Count != Count)
                return false;
            for (int i = 0; i < Count; i++)
                if (!EqualityComparer<T>.Default.Equals(this[i], other[i]))
                    return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = Count;
            foreach (T item in this)
                hash = hash * 31 + (item == null ? 0 : item.GetHashCode());
            return hash;
        }

        public override string ToString()
        {
            return string.Join("/", this);
        }
    }
}
