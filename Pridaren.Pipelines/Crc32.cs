/*
 * Computes a table-driven CRC: MakeTable runs once when the class is first used, and Calculate
 * then folds in each byte with one lookup instead of eight bit steps.
 */
namespace Pridaren.Pipelines
{
    /// <summary>The CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) of a byte array.</summary>
    public static class Crc32
    {
        static readonly uint[] s_table = MakeTable();

        public static uint Calculate(byte[] data)
        {
            // Starting from all ones and inverting at the end means an empty array gives 0.
            var crc = 0xFFFFFFFFu;
            foreach (var b in data) crc = s_table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }

        static uint[] MakeTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                var c = i;
                // Each step shifts one bit out and folds in the polynomial when that bit was set.
                for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }
    }
}
