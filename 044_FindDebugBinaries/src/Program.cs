/*
 * Command-line entry point that parses a root directory and a log file path. It runs
 * DebugBuildFinder on another thread while echoing its progress, then writes the found paths as
 * XML and lists them on the console.
 */
using System;
using System.IO;
using System.Threading;
using ArgParserLib;


namespace FindDebugBinaries
{
    class Program
    {
        static void Main(string[] args)
        {
            ArgDescriptor argRootDirectory = new ArgDescriptor("RootDirectory", "r", typeof(String), true, String.Empty, "The root directory to search through");
            ArgDescriptor argReportType = new ArgDescriptor("LogFile", "lf", typeof(String), false, @".\debugFileReport.xml", "The name of the log file to write the report to");

            ArgParser.Instance.AddArgument(argRootDirectory);
            ArgParser.Instance.AddArgument(argReportType);
            try
            {
                // On a parse failure the usage lines are printed and the program exits without
                // scanning.
                ArgParser.Instance.Run(args);
            }
            catch (ArgParserException)
            {
                String[] lines = ArgParser.Instance.GetUsage();
                foreach (String line in lines)
                    Console.WriteLine(line);
                return;
            }

            String outputFileName = (String)ArgParser.Instance.GetArgument("LogFile").Value;
            String rootDirectory = (String)ArgParser.Instance.GetArgument("RootDirectory").Value;
            // A root directory that does not exist ends the program with no output.
            if (Directory.Exists(rootDirectory))
            {
                DebugBuildFinder finder = new DebugBuildFinder(rootDirectory);
                finder.RunAsync();
                String currentFile = String.Empty;
                String currentDirectory = String.Empty;
                // Thread.Sleep(0) only yields, so this loop spins until the scan ends. A directory
                // or file is printed only when it differs from the last one printed, so one
                // sampled many times appears once, and one scanned between two samples is never
                // shown.
                while (finder.Status != DebugBuildFinder.FinderStatus.Finished)
                {
                    ScanInfo scanInfo = finder.CurrentScanInfo;
                    if (scanInfo.Directory != currentDirectory)
                    {
                        currentDirectory = scanInfo.Directory;
                        Console.WriteLine("Scanning Directory {0}", currentDirectory);
                    }
                    if (scanInfo.File != currentFile)
                    {
                        currentFile = scanInfo.File;
                        Console.WriteLine("Scanning File {0}", currentFile);
                    }
                    Thread.Sleep(0);
                }

                // Reached only after Status is Finished, so DebugBuilds holds the complete result
                // here.
                ReportGenerator generator = new XMLReportGenerator(finder.DebugBuilds, outputFileName, rootDirectory);
                generator.Run();
                Console.WriteLine("Searched {0} and all sub-directories for files linking to Microsoft Debug DLLS", rootDirectory);
                Console.WriteLine("Total files found is {0}", finder.DebugBuilds.Length);
                foreach (String file in finder.DebugBuilds)
                {
                    Console.WriteLine("\t{0}", file);
                }
            
            }
        }
    }
}
