// Stand-in for Sce.Atf.Pair of the Authoring Tools Framework (outside code that no registry
// serves); it has no Pridaren twin. Written from its callers: a value pair usable as a key.
using System;
using System.Collections.Generic;

namespace Sce.Atf
{
    /// <summary>Two values; pairs with equal values are equal.</summary>
    [Serializable]
    public struct Pair<T1, T2> : IEquatable<Pair<T1, T2>>
    {
        public T1 First;
        public T2 Second;

        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public bool Equals(Pair<T1, T2> other)
        {
            return EqualityComparer<T1>.Default.Equals(First, other.First) && EqualityComparer<T2>.Default.Equals(Second, other.Second);
        }

        public override bool Equals(object obj) { return obj is Pair<T1, T2> && Equals((Pair<T1, T2>)obj); }

        public override int GetHashCode()
        {
            return EqualityComparer<T1>.Default.GetHashCode(First) * 31 + EqualityComparer<T2>.Default.GetHashCode(Second);
        }
    }
}
