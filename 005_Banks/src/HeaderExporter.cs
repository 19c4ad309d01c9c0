/*
 * Writes a C header describing one bank. The header has a banner, a guard define built from the
 * bank name that also carries the bank ID, optional name defines, a block per visible sound, and
 * closing count defines. MakeDefine turns any string into a C-style upper-case identifier.
 * MakeULong packs up to eight ASCII bytes into a 64-bit value, and MakeU128String joins two such
 * values so sound names of up to sixteen characters fit in one literal.
 */
using System;
using System.IO;
using System.Text;

namespace Banks
{
    public static class HeaderExporter
    {
        public static void Write(Bank bank, string filename)
        {
            using (StreamWriter stream = new StreamWriter(filename))
            {
                stream.WriteLine("/*****************************************************************************");
                stream.WriteLine("*");
                stream.WriteLine("* File created by SCREAM Tool");
                stream.WriteLine("*");
                stream.WriteLine("*****************************************************************************/");

                // Create a definition prefix based on the bank name (forced uppercase).
                string bankDefine = MakeDefine("SND_BANK_" + bank.Name);

                stream.WriteLine();
                stream.WriteLine("#ifndef {0}", bankDefine);
                // The guard symbol is also given the bank ID as 16 hex digits, so an ID of 0x1A is
                // written as 0x000000000000001a.
                stream.WriteLine("#define {0} 0x{1:x16}", bankDefine, bank.ID.ToUInt());

                // Write out the bank name.
                if (bank.HasNames)
                {
                    // Bank name as ascii string zero padded to 64-bits.
                    stream.WriteLine();
                    stream.WriteLine("/* bank name */");
                    // On a little-endian machine the first character lands in the lowest byte, so
                    // a bank named "AB" gives 0x0000000000004241.
                    stream.WriteLine("#define {0}_NAME_U64 0x{1:x16}", bankDefine, MakeULong(bank.Name));
                    stream.WriteLine("#define {0}_NAME_STRING \"{1}\"", bankDefine, bank.Name);
                }

                stream.WriteLine();
                stream.WriteLine();
                stream.WriteLine("/* sounds */");
                // The index is counted over every sound, hidden or not, so it stays equal to the
                // sound's position in bank.Sounds.
                int sndIndx = 0;
                foreach (Sound s in bank.Sounds)
                {
                    if (!s.Hide)
                    {
                        string sndName = MakeDefine(s.Name);

                        stream.WriteLine();
                        stream.WriteLine("#define SND_INDX_{0} {1}", sndName, sndIndx);

                        if (bank.HasNames)
                        {
                            // Write the sound name and hash.
                            stream.WriteLine("#define SND_NAME_{0} \"{1}\"", sndName, s.Name);
                            stream.WriteLine("#define SND_NAME_U128_{0} {1}", sndName, MakeU128String(s.Name));
                        }
                    }

                    // The increment is outside the Hide check, so if sound 1 is hidden, the next
                    // visible sound still gets index 2.
                    sndIndx++;
                }
 
                stream.WriteLine();
                stream.WriteLine();
                // Both counts include hidden sounds, and an empty bank gives a max ID of -1.
                stream.WriteLine("#define {0}_MAX_SOUND_ID {1}", bankDefine, bank.Sounds.Count-1);
                stream.WriteLine("#define {0}_TOTAL_SOUNDS {1}", bankDefine, bank.Sounds.Count);
                stream.WriteLine();
                stream.WriteLine("#endif");
            }
        }

        /// <summary>
        /// Non-ASCII characters become underscores, ASCII letters are upper-cased, digits are kept
        /// and everything else becomes an underscore. For example, "Foo bar-2" becomes "FOO_BAR_2",
        /// "3d" becomes "_3D" and an empty string becomes "_".
        /// </summary>
        public static string MakeDefine(string s)
        {
            StringBuilder sb = new StringBuilder(s);
            for (int i = 0; i < sb.Length; i++)
            {
                char c = sb[i];
                if (c > 127)
                    sb[i] = '_';
                else if (char.IsLetter(c))
                    sb[i] = char.ToUpper(c);
                else if (!char.IsDigit(sb[i]))
                    sb[i] = '_';
            }

            // Prefix digit with an underscore.
            if (sb.Length == 0 || char.IsDigit(sb[0]))
                sb.Insert(0, '_');

            return sb.ToString();
        }


        /// <summary>
        /// Characters past the eighth are dropped, and shorter strings are zero-filled. The byte
        /// order of the result follows the machine's endianness through BitConverter.
        /// </summary>
        private static ulong MakeULong(string s)
        {
            byte[] hashBytes = new byte[8];
            byte[] sBytes = System.Text.Encoding.ASCII.GetBytes(s);
            // Copy as many bytes of the string as will fit in the hash.
            for (int i = 0; (i < sBytes.Length) && (i < hashBytes.Length); i++)
                hashBytes[i] = sBytes[i];
            // Zero out the remaining bytes in the hash.
            for (int i = sBytes.Length; i < hashBytes.Length; i++)
                hashBytes[i] = 0;
            // Return the result.
            return BitConverter.ToUInt64(hashBytes, 0);
        }

        /// <summary>
        /// The low 64 bits come from characters 0 to 7 and the high 64 bits from characters 8 to
        /// 15, and anything after that is dropped. For example, "ABCDEFGHIJ" puts "IJ" in the upper
        /// half, and the result is 32 hex digits with an LL suffix.
        /// </summary>
        private static string MakeU128String(string s)
        {
            ulong ls64 = MakeULong(s);
            ulong ms64 = 0;
            if (s.Length > 8)
                ms64 = MakeULong(s.Substring(8));
            return string.Format("0x{0:x16}{1:x16}LL", ms64, ls64);
        }
    }
}
