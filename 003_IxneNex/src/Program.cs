/*
 * Validates the single XML file named on the command line against the schemas named by its own
 * schema location hints, and returns exit code 0 only when nothing was reported. Main resets a
 * shared static flag, reads the whole file, and then checks the flag. The callback prints each
 * error or warning with its line number and clears that flag.
 */
using System;
using System.Xml;
using System.Xml.Schema;


namespace IxneNex
{
    class Program
    {
        /// <summary>
        /// Pass/fail flag shared by Main and ValidationCallBack.
        /// </summary>
        private static bool m_valid;

        // Error handling for schema validation
        private static void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            Console.WriteLine("Error: line " + args.Exception.LineNumber + " : " + args.Message);
            // ReportValidationWarnings routes warnings here too, so a warning also fails the run.
            m_valid = false;
        }

     
        private static void PrintSyntax()
        {
            Console.WriteLine("UtValidateSchema syntax: UtValidateSchema <velvabexFile>");
            Console.WriteLine("\t<velvabexFile> - Path the the velvabex file to validate.");
        }

        //--------------------------------------------------------
        // Main
        // Start program execution
        //--------------------------------------------------------
        static int Main(string[] args)
        {
            try
            {
                int length = args.Length;
                if (length != 1)
                {
                    Console.WriteLine("Error: Wrong number of arguments.");
                    PrintSyntax();
                    return 1;
                }

                m_valid = true;
                //validate the file against the schema file
                XmlReaderSettings settings = new XmlReaderSettings();
                // No schema is added to settings.Schemas, so the schemas come only from hints
                // inside the document.
                settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
                settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
                // Validation happens during the Read calls that follow, so the callback fires
                // while the file is being read.
                XmlReader reader = XmlReader.Create(args[0], settings); // velvabexFile

                while (reader.Read()) ; // Parse velvabex file
                reader.Close();

                // Returns 0 only if no callback fired while the whole file was read.
                return (m_valid == true) ? 0 : 1;
            }

            catch (System.Exception ex)
            {                
                // Ill-formed XML or an unreadable file throws instead of calling back, and also
                // exits with 1.
                Console.WriteLine("Error: " + ex.Message);
                return 1;
            }
        }
    }
}
