using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Home.Dcc.Animation
{
    /// <summary>
    /// An animation compression preset is a list "group,tolerance,bitpack;..." with one entry per
    /// joint group, e.g. "headneck,2,True;leftarm,0,False;...". The group names are those of the
    /// preset template's toleranceSet entries, less "Compression".
    /// </summary>
    public static class CompressionPresetNormalizing
    {
        public enum JointGroup
        {
            HeadNeck,
            LeftArm,
            LeftHand,
            LeftFingers,
            LeftLeg,
            RightArm,
            RightHand,
            RightFingers,
            RightLeg,
            Hips,
            Spine,
            Pelvis
        }

        /// <summary>
        /// Lower case, without white space: "HeadNeck, 2, True" gives "headneck,2,true".
        /// </summary>
        public static string RemoveCapsAndSpaces(string preset)
        {
            return Regex.Replace(preset, @"\s+", "").ToLowerInvariant();
        }

        /// <summary>
        /// True when every joint group is named, in lower case, and followed by a number and a
        /// boolean.
        /// </summary>
        public static bool IsPresetValid(string preset)
        {
            List<string> tokens = Tokens(preset);
            double tolerance;
            bool bitpack;
            foreach (string name in Enum.GetNames(typeof(JointGroup)))
            {
                int index = tokens.IndexOf(name.ToLowerInvariant());
                if (index < 0 || index + 2 >= tokens.Count
                    || !double.TryParse(tokens[index + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out tolerance)
                    || !bool.TryParse(tokens[index + 2], out bitpack))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The preset with every joint group once, in JointGroup order; a group missing from the
        /// given preset (which may be empty) gets "0,False".
        /// </summary>
        public static string GetNormalizedPreset(string preset)
        {
            List<string> tokens = Tokens(RemoveCapsAndSpaces(preset ?? ""));
            StringBuilder normalized = new StringBuilder();
            foreach (string name in Enum.GetNames(typeof(JointGroup)))
            {
                string group = name.ToLowerInvariant();
                string tolerance = "0";
                bool bitpack = false;
                int index = tokens.IndexOf(group);
                if (index >= 0 && index + 2 < tokens.Count)
                {
                    tolerance = tokens[index + 1];
                    bool.TryParse(tokens[index + 2], out bitpack);
                }
                normalized.AppendFormat("{0},{1},{2};", group, tolerance, bitpack);
            }
            return normalized.ToString();
        }

        private static List<string> Tokens(string preset)
        {
            return new List<string>(preset.Split(',', ';'));
        }
    }
}
