using System;

namespace ConvertLightmaps
{
    /// <summary>
    /// Writes the converter's messages to the console.
    /// </summary>
    static class Logger
    {
        public static void Log(string message)
        {
            Console.WriteLine(message);
        }
    }
}
