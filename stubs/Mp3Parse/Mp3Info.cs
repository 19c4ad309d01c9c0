// Stands in for the native Mp3Parse.dll that 005 Banks calls for an MP3 stream's channels,
// duration and sample rate: walks the MPEG audio frame headers of the file.
using System.IO;

namespace Mp3Parse
{
    public static class Mp3Info
    {
        static readonly int[,] s_bitrates =
        {
            { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 },   // MPEG 1 layer I
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },      // MPEG 1 layer II
            { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },       // MPEG 1 layer III
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },      // MPEG 2/2.5 layer I
            { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 },           // MPEG 2/2.5 layers II, III
        };
        static readonly int[] s_rates = { 44100, 48000, 32000 };

        /// <summary>
        /// Reads the first frame's channels and sample rate and adds up every frame's samples for
        /// the duration in milliseconds. False when no frame is found.
        /// </summary>
        public static bool Parse(string filename, out int channels, out int duration, out int sampleRate)
        {
            channels = duration = sampleRate = 0;
            var data = File.ReadAllBytes(filename);
            var at = 0;
            if (data.Length > 10 && data[0] == 'I' && data[1] == 'D' && data[2] == '3')
                at = 10 + (data[6] << 21 | data[7] << 14 | data[8] << 7 | data[9]);
            long samples = 0;
            while (at + 4 <= data.Length)
            {
                int version = (data[at + 1] >> 3) & 3, layer = 4 - ((data[at + 1] >> 1) & 3);
                int bitrateIndex = data[at + 2] >> 4, rateIndex = (data[at + 2] >> 2) & 3;
                if (data[at] != 0xFF || (data[at + 1] & 0xE0) != 0xE0 || version == 1 || layer == 4
                    || bitrateIndex == 0 || bitrateIndex == 15 || rateIndex == 3)
                {
                    at++;
                    continue;
                }
                var mpeg1 = version == 3;
                var rate = s_rates[rateIndex] >> (mpeg1 ? 0 : version == 2 ? 1 : 2);
                var bitrate = 1000 * s_bitrates[mpeg1 ? layer - 1 : layer == 1 ? 3 : 4, bitrateIndex];
                var padding = (data[at + 2] >> 1) & 1;
                var frameSamples = layer == 1 ? 384 : layer == 3 && !mpeg1 ? 576 : 1152;
                var length = layer == 1 ? (12 * bitrate / rate + padding) * 4 : frameSamples / 8 * bitrate / rate + padding;
                if (sampleRate == 0)
                {
                    sampleRate = rate;
                    channels = (data[at + 3] >> 6) == 3 ? 1 : 2;
                }
                samples += frameSamples;
                at += length;
            }
            if (sampleRate == 0) return false;
            duration = (int)(samples * 1000 / sampleRate);
            return true;
        }
    }
}
