using System;

namespace Pridaren.Utilities
{
    /// <summary>Small numeric helpers.</summary>
    public static class MathUtil
    {
        /// <summary>The value limited to the range [min, max].</summary>
        public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
                return min;
            if (value.CompareTo(max) > 0)
                return max;
            return value;
        }

        /// <summary>The value wrapped into [min, max): Wrap(370, 0, 360) is 10, Wrap(-10, 0, 360) is 350.</summary>
        public static int Wrap(int value, int min, int max)
        {
            int range = max - min;
            int offset = (value - min) % range;
            if (offset < 0)
                offset += range;
            return min + offset;
        }

        /// <summary>The value rounded to the nearest multiple of step; a step of 0 or less leaves it.</summary>
        public static int Snap(int value, int step)
        {
            if (step <= 0)
                return value;
            return (int)Math.Round((double)value / step, MidpointRounding.AwayFromZero) * step;
        }

        /// <summary>Whichever of a and b lies nearer to value; a on a tie.</summary>
        public static float Closest(float value, float a, float b)
        {
            return Math.Abs(value - a) <= Math.Abs(value - b) ? a : b;
        }
    }
}
