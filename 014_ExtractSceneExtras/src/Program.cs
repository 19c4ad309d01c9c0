/*
 * Command-line entry that takes a velvabex input path and an output scene path, deletes any
 * earlier extras file derived from the output path, then runs an Extractor over the input. Every
 * message goes through the same switch: the console while ErrorsToConsole is true, otherwise a
 * Windows Forms message box.
 */
using System;
using System.Windows.Forms;
using ExtractSceneExtras.ObjectExtractor;
using ArgParserLib;

namespace ExtractSceneExtras
{
    static class Program
    {
        /// <summary>
        /// Initialised to true and never changed within this class, so messages go to the console.
        /// </summary>
        private static bool m_bErrorsToConsole = true;

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that shows message boxes.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            //create arg parser and add our arguments
            ArgParser p = ArgParser.Instance;
            // Both arguments are required. Run throws when one is missing or malformed, and each
            // of those failures exits without extracting.
            p.AddArgument(new ArgDescriptor("filename", "f", typeof(String), true, "", "The velvabex file that is to have data extracted from"));
            p.AddArgument(new ArgDescriptor("output", "o", typeof(string), true, "", "The output scene file that will be created, should end in _extras.scene"));

            try
            {
                p.Run(args);
            }
            catch (ArgParserMissingRequiredException e)
            {
                if (ErrorsToConsole)
                {
                    Console.Write("You are missing a required argument: " + e.Message);
                }
                else
                {
                    MessageBox.Show("You are missing a required argument: " + e.Message);
                }
                return;
            }
            catch (ArgParserBadValueException e)
            {
                if (ErrorsToConsole)
                {
                    Console.Write("There is a problem with the arguments: " + e.Message);
                }
                else
                {
                    MessageBox.Show("There is a problem with the arguments: " + e.Message);
                }
                return;
            }
            // Run has succeeded at this point, so both required values are present.
            string szFileName = p.GetArgument("filename").Value.ToString();
            string szOutput = p.GetArgument("output").Value.ToString();

            // Remove old file
            DeleteExtrasFile(szOutput);

            // Extract
            Extractor extractor = new Extractor();
            extractor.Extract(szFileName, szOutput);
        }

        /// <summary>
        /// Derives the extras path by replacing .scene with _extras.scene, so level.scene becomes
        /// level_extras.scene. A path without .scene is left unchanged, fails the check, and
        /// nothing is deleted. A failed delete only warns, and extraction still runs.
        /// </summary>
        private static void DeleteExtrasFile(string output)
        {
            string szOutputExtras = output.Replace(".scene", "_extras.scene");
            if (!szOutputExtras.Contains("_extras.scene"))
            {
                return;
            }

            try
            {
                // Delete the extras file if it exists ( as may have been previously extracted).
                if (System.IO.File.Exists(szOutputExtras))
                {
                    System.IO.File.Delete(szOutputExtras);
                }
            }
            catch (System.SystemException e)
            {
                if (ErrorsToConsole)
                {
                    Console.Write("Warning: Can't delete extras file : " + e.Message);
                }
                else
                {
                    MessageBox.Show("Warning: Can't delete extras file : " + e.Message);
                }
            }
        }

        /// <summary>
        /// Console.Write adds no newline, so consecutive messages run together.
        /// </summary>
        public static void Error(string msg)
        {
            if (ErrorsToConsole)
            {
                Console.Write(msg);
            }
            else
            {
                MessageBox.Show(msg);
            }
        }

        public static bool ErrorsToConsole
        {
            get { return Program.m_bErrorsToConsole; }
        }
    }
}
