/*
 * Writes a plain text file that lists each sound of a bank on its own line, replacing any existing
 * file at that path.
 */
using System.IO;

namespace Banks
{
    public static class TextExporter
    {
        public static void Write(Bank bank, string filename)
        {
            using (StreamWriter writer = new StreamWriter(filename))
            {
                // Set a variable to hold the line number.
                int i = 0;

                // Write the text file.
                foreach (var sound in bank.Sounds)
                {
                    // Hidden sounds are written by position, so a hidden third sound appears as
                    // hidden_2.
                    if (sound.Hide)
                    {
                        writer.WriteLine("hidden_{0}", i);
                    }
                    else
                    {
                        writer.WriteLine(sound.Name);
                    }
                    i++;
                }
                
            }
        }
    }
}
