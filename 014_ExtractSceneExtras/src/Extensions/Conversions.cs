/*
 * Converts a trimmed, single-space-separated list of numbers, such as "1 2.5 3", into a float or
 * int array with one entry per token.
 */
using System;

namespace ExtractSceneExtras.Extensions
{
    public class Conversions
    {
        public static float[] StringToFloatArray(string s)
        {
            s = s.Trim();
            // The split is on single spaces, so two adjacent spaces produce an empty token, which
            // Parse rejects with FormatException. Parse also uses the current culture's number
            // format.
            string[] split = s.Split(' ');
            float[] output = new float[split.Length];

            for (int i = 0; i < split.Length; ++i)
            {
                output[i] = float.Parse(split[i]);
            }

            return output;
        }

        public static int[] StringToIntArray(string s)
        {
            s = s.Trim();
            string[] split = s.Split(' ');
            int[] output = new int[split.Length];

            for (int i = 0; i < split.Length; ++i)
            {
                output[i] = int.Parse(split[i]);
            }

            return output;
        }


    }
}
