using System;
using System.Collections.Generic;
using System.Drawing;
using Pridaren.Sled.Util;

namespace Pridaren.Sled.Shared
{
    public enum SledTTYFilterResult
    {
        Pass,
        Block,
    }

    /// <summary>
    /// A TTY filter: a pattern where '*' stands for any text, what to do with a matching line
    /// and the colours a passed line is shown in. The pattern is split once into its literal
    /// pieces and its star positions for the matcher.
    /// </summary>
    public class SledTTYFilter
    {
        public SledTTYFilter(string filter, SledTTYFilterResult result, Color textColor, Color backgroundColor)
        {
            Filter = filter;
            Result = result;
            TextColor = textColor;
            BackgroundColor = backgroundColor;
            Asterisks = SledUtil.IndicesOf(filter, '*');
            FilterList = new List<string>(filter.Split(new char[] { '*' }, StringSplitOptions.RemoveEmptyEntries));
            FirstAsterisk = filter.StartsWith("*");
            LastAsterisk = filter.EndsWith("*");
        }

        public string Filter { get; private set; }
        public SledTTYFilterResult Result { get; private set; }
        public Color TextColor { get; private set; }
        public Color BackgroundColor { get; private set; }
        public int[] Asterisks { get; private set; }
        public IList<string> FilterList { get; private set; }
        public bool FirstAsterisk { get; private set; }
        public bool LastAsterisk { get; private set; }

        public override string ToString()
        {
            return Filter;
        }
    }
}
