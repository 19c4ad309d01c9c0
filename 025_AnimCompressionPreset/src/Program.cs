/*
 * Entry point that sets the culture, parses the arguments and writes the preset XML.
 */
using System;
using Home.Core;

namespace AnimCompressionPreset
{
    class Program
    {
        static void Main(string[] args)
        {
            // Done before the preset is parsed, since number parsing uses the current culture.
            Config.SetInvariantCulture();
            GetArgs param = new GetArgs(args);

            // Checked first because the CompressionValues constructor expects every joint group in
            // the preset.
            if (!param.IsPresetValid())
            {
                Console.WriteLine("Input arguments are not correct!");
                return;
            }

            CompressionValues compressionValues = new CompressionValues(param.Preset);

            CreatePresetXml.CreatePreset(param.In, param.Out, compressionValues);

        }
    }
}
