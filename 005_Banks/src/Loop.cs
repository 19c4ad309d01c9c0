namespace Banks {
    /// <summary>
    /// A lightweight struct representing a loop region in an audio file. Uses half-open [Start, End) semantics: Start is inclusive, End is exclusive.
    /// </summary>
    public struct Loop {
        public int Start;
        public int End;
        public Loop(int start, int end) { Start = start; End = end; }

        /// <summary>
        /// number of samples in the loop: End - Start
        /// </summary>
        public int Length => End - Start;
        /// <summary>
        /// Negative bounds make a loop empty even when End &gt; Start.
        /// </summary>
        public bool IsEmpty => Length <= 0 || Start < 0 || End < 0;

        public override bool Equals(object other) {
            if (!(other is Loop)) return false;
            return this == (Loop)other;
        }

        public static bool operator ==(Loop left, Loop right) {
            // Any two empty loops are equal whatever their bounds, e.g. (5,5) == (-1,3).
            return (left.Start == right.Start && left.End == right.End) || (left.IsEmpty && right.IsEmpty);
        }
        public static bool operator !=(Loop left, Loop right) { return !(left == right); }
        public override int GetHashCode() {
            // All empty loops compare equal, so they must share one hash code; returning 0 keeps
            // that rule.
            if (IsEmpty) return 0;
            return (Start * 397) ^ End;
        }
    }
}
