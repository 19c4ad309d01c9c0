using System;
using System.Text.RegularExpressions;

namespace Home.Video
{
    /// <summary>
    /// Methods used in the validation file
    /// </summary>
    class ValidationMethods
    {
        public ValidationMethods()
        {
        }

        /// <summary>
        /// Returns false only for landscape sizes (width/height &gt; 1) whose value lies strictly
        /// between the bounds. Portrait and square sizes always return true. Example: 1920x1080
        /// with bounds 1000..2000 gives ratio 1.78 and 1000 &lt; 1920 &lt; 2000, so false.
        /// </summary>
        private bool TestSizeBoundary(decimal width, decimal height, decimal value, decimal lowBoundary, decimal highBoundary)
        {
            // A zero height is treated as 1 so the ratio never divides by zero.
            if (height == 0)
                height = 1;

            if (width / height > 1 && value > lowBoundary && value < highBoundary)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the width and height
        /// </summary>
        /// <param name="value">WxH format</param>
        private bool GetWidthHeight(string value, out decimal width, out decimal height)
        {
            // resolution width/height
            Regex reg = new Regex(@"(.*)x(.*)");
            // The greedy first group splits at the last 'x', so "1920x1080" gives 1920 and 1080.
            Match match = reg.Match(value);

            // The pattern has two groups, so the group count is the same for every input. Whether
            // the text parses is decided by decimal.Parse.
            if (match.Groups.Count >= 3)
            {
                width = decimal.Parse(match.Groups[1].Value);
                height = decimal.Parse(match.Groups[2].Value);
                return true;
            }

            width = 0;
            height = 0;
            return false;
        }

        /// <summary>
        /// Returns true if the widht is not between these two values, extraArgs is [ lowWidth, highWidth ] and width is a decimal
        /// </summary>
        public bool TestWidthBoundary(string value, string[] extraArgs)
        {
            if (extraArgs.Length != 2)
            {
                throw new Exception("Incorrect number of arguments passed in TestWidthBoundary");
            }

            decimal width;
            decimal height;

            if (!GetWidthHeight(value, out width, out height))
            {
                throw new Exception("Image size not in width x height format");
            }

            decimal lowWidth = decimal.Parse(extraArgs[0]);
            decimal highWidth = decimal.Parse(extraArgs[1]);
            // The caller treats a false result as a failed test. A landscape width inside the
            // bounds therefore triggers the test's message.
            return TestSizeBoundary(width, height, width, lowWidth, highWidth);
        }

        /// <summary>
        /// Returns true if the height is not between these two values, extraArgs is [ lowHeight, highHeight ] and height is a decimal
        /// </summary>
        public bool TestHeightBoundary(string value, string[] extraArgs)
        {
            if (extraArgs.Length != 2)
            {
                throw new Exception("Incorrect number of arguments passed in TestHeightBoundary");
            }

            decimal width;
            decimal height;

            if (!GetWidthHeight(value, out width, out height))
            {
                throw new Exception("Image size not in width x height format");
            }

            decimal lowHeight = decimal.Parse(extraArgs[0]);
            decimal highHeight = decimal.Parse(extraArgs[1]);
            // Same rule as the width test, but the height is compared while the ratio is still
            // width/height.
            return TestSizeBoundary(width, height, height, lowHeight, highHeight);
        }
    }
}
