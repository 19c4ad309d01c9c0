/*
 * Checks that Options.ProcessCommandLine fills in its properties, first from a tokenised sample
 * command-line file with fixed expected values, then from random values. The random pass runs ten
 * rounds. Each round uses a fresh Options but the same dictionary, overwrites its eight values,
 * and builds a command line of "-key value" pairs from them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NUnit.Framework;
using TestUtils;

namespace ExportConfigRunner.UnitTests
{
    [TestFixture]
    public class OptionsTests
    {
        /// <summary>
        /// Tests we can process a simple command line.
        /// </summary>
        [Test]
        public void CommandArgsProcessing()
        {
            string[] cmdLine = CommandLine.TokeniseFile(@"..\..\UnitTests\OptionsCommandLineTestData.txt");
            
            Options options = new Options();
            options.ProcessCommandLine(cmdLine);

            // The whole base-aliases value is compared verbatim, so its spacing and the trailing
            // exclude and log arguments must come through processing unchanged.
            Assert.AreEqual(@"-alias $RELATIVE_IMOGEN_PATH=""hts/tools/development/atgtools/bin"" -alias $PERFORCE_BASEPATH=""d:/online/hub"" -alias $IN_REL_DIR=""Furniture/Home"" -alias $IN_FILE=""Home_Chair01"" -alias $IN_EXT=""ma"" -alias $TOOLS_ROOT=""d:/online/hts/tools/development"" -alias $OBJECT_ID=""0000000000000100"" -alias $OBJECT_SET=""0"" -alias $OBJECT_CATAGORY=""0"" -alias $OBJECT_ENTITLEMENTID=""10"" -alias $OBJECT_ALLOWEDNUMBER=""100"" -alias $TOOL_PERFORCE_MANAGER=""D:/Online/hts/Tools/Development/Utilities/Dummy.exe""   -exclude Checkin -exclude Checkout   -log ""..\..\UnitTests\TestLog.xml""",
                            options.BaseAliases);
            Assert.AreEqual(@"Maya", options.Dcc);
            Assert.AreEqual(@"..\..\UnitTests\ExportConfig.out.xml", options.ExportConfigFile);
            Assert.AreEqual(@"D:/Online/hts/Tools/Development/ArtTools/DccShared/dialogs/HomeExporter.exe", options.HomeExporter);
            Assert.AreEqual(@"HomeIpc", (options.IpcFilename));
            Assert.AreEqual(@"524288", (options.IpcSize));
            Assert.AreEqual(false, options.JustGetDccCommands);
            Assert.AreEqual(@"..\..\UnitTests\TestLog.xml", options.LogFile);
            Assert.AreEqual(@"..\..\UnitTests\TestPipeline.xml", options.PipelineFile);
 
            
            Dictionary<String, String> keyvalues = new Dictionary<String, String>();
            for(int i=0; i<10; ++i)
            {
                Options optionsTest = new Options();
                keyvalues["exportconfigfile"] = Fuzzing.RandomString();
                keyvalues["pipelineFile"] = Fuzzing.RandomString();
                keyvalues["dcc"] = Fuzzing.RandomString();
                keyvalues["homeexporter"] = Fuzzing.RandomString();
                keyvalues["basealiases"] = Fuzzing.RandomString();
                keyvalues["logFile"] = Fuzzing.RandomString();
                keyvalues["ipcName"] = Fuzzing.RandomString();
                keyvalues["ipcSize"] = Fuzzing.RandomString();

                List<String> cmdline = new List<String>();
                foreach (string key in keyvalues.Keys)
                {
                    cmdline.Add("-" + key);
                    cmdline.Add(keyvalues[key]);
                }

                optionsTest.ProcessCommandLine(cmdline.ToArray());

                // Each key is matched to a property by case-insensitive name, so pipelineFile
                // checks PipelineFile. A key with no such property, such as ipcName next to
                // IpcFilename, is skipped without any assertion.
                foreach (string key in keyvalues.Keys)
                {
                    // Reflection runs again for every key. Only public properties are returned, so
                    // option values held in fields are not checked.
                    PropertyInfo[] piItems = optionsTest.GetType().GetProperties();

                    foreach (PropertyInfo opt in piItems)
                    {
                        if (opt.Name.ToLower() == key.ToLower())
                        {
                            // GetValue returns object, so this comparison depends on the property
                            // being a string equal to the random input.
                            Assert.AreEqual(keyvalues[key], opt.GetValue(optionsTest, null));
                            // The loop stops at the first matching name, so any other properties
                            // that differ only in case are left unchecked.
                            break;
                        }
                    }
                }
            }
        }
    }
}
