using System;
using System.Text;

namespace TestUtils
{
    /// <summary>
    /// Random input for tests.
    /// </summary>
    public class Fuzzing
    {
        private static readonly Random s_random = new Random();
        private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_.";

        /// <summary>
        /// One to sixteen letters, digits, '_' or '.', so it never reads as a command-line option.
        /// </summary>
        public static string RandomString()
        {
            int length = s_random.Next(1, 17);
            StringBuilder sb = new StringBuilder(length);
            for (int i = 0; i < length; i++)
                sb.Append(Characters[s_random.Next(Characters.Length)]);
            return sb.ToString();
        }
    }
}
