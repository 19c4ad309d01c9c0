/*
 * Computes an MD5 digest of a byte array, a UTF-8 string, a stream or a file, and keeps the 16
 * digest bytes together with a 32-bit sum of them. Each constructor first calls
 * InitializeInnerHash, which sets up zeroed bytes and a new MD5 instance, then one of the
 * ComputeHash overloads replaces the bytes and refreshes the sum. The array properties and the CRC
 * reinterpret those same bytes, ToString prints them as two hexadecimal halves, and Parse rebuilds
 * an instance from such text.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Home.Core.Hash
{
    public class Hash
    {
        /// <summary>
        /// Sum of the four 32-bit words read from the digest, added as uint, so in the default
        /// unchecked context it wraps past 2^32.
        /// </summary>
        private uint m_ChecksumHash;
        /// <summary>
        /// Holds 16 zero bytes until a ComputeHash overload or Parse replaces them with a digest.
        /// </summary>
        private byte[] m_bytes = null;
        private MD5 m_md5 = null;

        public Hash()
        {
            InitializeInnerHash();
        }

        public Hash(byte[] srcBytes)
        {
            InitializeInnerHash();
            ComputeHash(srcBytes);
        }

        public Hash(string srcString)
        {
            InitializeInnerHash();
            byte[] srcBytes = Encoding.UTF8.GetBytes(srcString);
            ComputeHash(srcBytes);
        }

        /// <summary>
        /// If the file's read-only bit is set it is cleared before opening, and the finally block
        /// restores the original attributes even when hashing throws.
        /// </summary>
        public Hash(FileInfo fileInfo)
        {
            InitializeInnerHash();
            string fullName = fileInfo.FullName;
            FileAttributes attr = File.GetAttributes(fullName);
            bool bRW = ((attr & FileAttributes.ReadOnly) == 0);
            FileAttributes newAttr;
            if (!bRW)
            {
                // Is read-only, temporarily remove the read-only attribute for calculation
                newAttr = attr & ~FileAttributes.ReadOnly;
                File.SetAttributes(fullName, newAttr);
            }
            try
            {
                // Open stream from selected file
                using (FileStream inStream = new FileStream(fullName, FileMode.Open, FileAccess.Read))
                {
                    ComputeHash(inStream);
                    inStream.Close();
                }
            }
            finally
            {
                if (!bRW)
                {
                    File.SetAttributes(fullName, attr);
                }
            }
        }

        public Hash(Stream inStream)
        {
            InitializeInnerHash();
            ComputeHash(inStream);
        }


        private void InitializeInnerHash()
        {
            m_bytes = new byte[16];
            for (int i = 0; i < m_bytes.Length; i++)
            {
                m_bytes[i] = 0;
            }
            // Each instance gets its own MD5 object, and each ComputeHash call on it digests a
            // whole input at once.
            m_md5 = MD5.Create();
            m_md5.Initialize();
        }

        public byte[] Bytes
        {
            get
            {
                return m_bytes;
            }
        }

        public uint[] UInt32Array
        {
            get
            {
                uint[] u32 = new uint[4];
                for (int ctr = 0; ctr < 4; ctr++)
                {
                    // BitConverter uses the machine's byte order, so on little-endian hardware
                    // bytes 0 to 3 form word 0 with byte 0 as its lowest byte.
                    u32[ctr] = BitConverter.ToUInt32(m_bytes, 4 * ctr);
                }
                return u32;
            }
        }

        public ulong[] UInt64Array
        {
            get
            {
                ulong[] u64 = new ulong[2];
                u64[0] = BitConverter.ToUInt64(m_bytes, 0);
                u64[1] = BitConverter.ToUInt64(m_bytes, 8);
                return u64;
            }
        }

        public ushort[] UInt16Array
        {
            get
            {
                ushort[] u16 = new ushort[8];
                for (int ctr = 0; ctr < 8; ctr++)
                {
                    u16[ctr] = BitConverter.ToUInt16(m_bytes, 2 * ctr);
                }
                return u16;
            }
        }

        public uint UInt32Hash
        {
            get
            {
                return m_ChecksumHash;
            }
        }

        /// <summary>
        /// A CRC-16 (CCITT: polynomial 0x1021, start 0xFFFF) of the 16 digest bytes.
        /// </summary>
        public ushort UInt16CRC
        {
            get
            {
                ushort crc = 0xFFFF;
                foreach (byte b in m_bytes)
                {
                    crc ^= (ushort)(b << 8);
                    for (int bit = 0; bit < 8; bit++)
                    {
                        // Each of the eight steps shifts the register left one bit and xors in the
                        // polynomial when the bit shifted out was set.
                        crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                    }
                }
                return crc;
            }
        }

        public override string ToString()
        {
            ulong lo64, hi64;
            lo64 = BitConverter.ToUInt64(m_bytes, 0);
            hi64 = BitConverter.ToUInt64(m_bytes, 8);
            StringBuilder sb = new StringBuilder();
            // The x8 format pads to at least eight digits, not sixteen, so a half whose value is 1
            // prints as "00000001" and the whole string can be shorter than 32 characters.
            sb.AppendFormat("{0:x8}", lo64);
            sb.AppendFormat("{0:x8}", hi64);
            return sb.ToString();
        }

        private void Calculate32BitChecksum()
        {
            m_ChecksumHash = 0;
            for (int ctr = 0; ctr < 4; ctr++)
            {
                uint t = BitConverter.ToUInt32(m_bytes, 4 * ctr);
                m_ChecksumHash += t;
            }
        }

        private void ComputeHash(byte[] srcBytes)
        {
            m_bytes = m_md5.ComputeHash(srcBytes);
            Calculate32BitChecksum();
        }

        private void ComputeHash(Stream inStream)
        {
            m_bytes = m_md5.ComputeHash(inStream);
            Calculate32BitChecksum();
        }

        static public Hash Parse(string s)
        {
            Hash  hash = new Hash(); 
            // Decodes the two hex halves written by ToString back into the digest bytes. A 32-digit
            // string splits into sixteen and sixteen; a shorter one (a half printed with fewer
            // digits) is split in the middle, which is a guess.
            int loDigits = s.Length - Math.Min(16, s.Length / 2);
            hash.m_bytes = BitConverter.GetBytes(Convert.ToUInt64(s.Substring(0, loDigits), 16))
                .Concat(BitConverter.GetBytes(Convert.ToUInt64(s.Substring(loDigits), 16))).ToArray();
            // The sum is rebuilt from the parsed bytes so that UInt32Hash agrees with a hash
            // computed directly.
            hash.Calculate32BitChecksum();
            return hash;
        }

        static public Hash FromFile(string fileName)
        {
            FileInfo inFile = new FileInfo(fileName);
            // Goes through the FileInfo constructor, so the same read-only handling applies.
            return new Hash(inFile);
        }

        static public Hash FromString(string srcString)
        {
            return new Hash(srcString);
        }

        static public Hash FromStream(Stream inStream)
        {
            return new Hash(inStream);
        }

    }
}
