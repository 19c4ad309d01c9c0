/*
 * Holds one compression setting per joint group, an absolute tolerance and a bitpack flag, built
 * either as all-default or by parsing a preset string. The preset parser turns the stored absolute
 * into a thousandth of the number written in the preset. The two getters look a setting up by the
 * exact enum member name, which is how the XML writer reads values back for each group.
 */
using System;
using System.Collections.Generic;
using JointGroup = Home.Dcc.Animation.CompressionPresetNormalizing.JointGroup;

namespace AnimCompressionPreset
{
    class CompressionValues
    {
        /// <summary>
        /// Both constructors add an entry for every member of the enum, so lookups by a valid
        /// member name always find a value.
        /// </summary>
        Dictionary<JointGroup, CompressionSetting> jointGroups = new Dictionary<JointGroup, CompressionSetting>();

        class CompressionSetting
        {
            public CompressionSetting()
            {
                this.absolute = 0;
                this.bitpack = false;
            }

            public CompressionSetting(double absolute, bool bitpack)
            {
                this.absolute = absolute;
                this.bitpack = bitpack;
            }

            public double absolute;
            public bool bitpack;
        }

        public CompressionValues()
        {
            foreach (var jointGroup in Enum.GetValues(typeof(JointGroup)))
            {
                jointGroups.Add((JointGroup)jointGroup, new CompressionSetting());
            }
        }

        public CompressionValues(string preset)
        {
            // Both separators are treated alike, so "spine,5;true" and "spine;5,true" split to the
            // same three tokens; tokens are not trimmed.
            string[] splitValues = preset.Split(new char[] { ',', ';' });

            foreach ( var jointGroup in Enum.GetValues(typeof(JointGroup)) )
            {

                string jointGroupName = Enum.GetName(typeof(JointGroup), jointGroup).ToLower();
                // The number and the flag for a group are the two tokens after its lowercase name;
                // for "spine,5,true" this gives absolute 5 / 1000 = 0.005 and bitpack true.
                int index = new List<string>(splitValues).IndexOf(jointGroupName);

                double absolute = Convert.ToDouble(splitValues[index+1]) / 1000.0;
                bool bitpack = Convert.ToBoolean(splitValues[index+2]);
                jointGroups.Add((JointGroup)jointGroup, new CompressionSetting(absolute, bitpack));
            }

        }

        public double GetCompressionValueAbsolute(string jointGroupName)
        {
            // Enum.Parse here is case-sensitive, so the name must match the member exactly, and an
            // unknown name throws.
            JointGroup jointGroup = (JointGroup)Enum.Parse(typeof(JointGroup), jointGroupName);
            return jointGroups[jointGroup].absolute;
        }

        public bool GetCompressionValueBitpack(string jointGroupName)
        {
            JointGroup jointGroup = (JointGroup)Enum.Parse(typeof(JointGroup), jointGroupName);
            return jointGroups[jointGroup].bitpack;
        }
    }
}
