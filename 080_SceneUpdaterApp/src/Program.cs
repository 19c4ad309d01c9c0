/*
 * Command-line entry point that reads an input path, an output path and an optional version, then
 * updates a scene file. It parses arguments first and stops with a message if a required one is
 * missing. It also stops if the input file does not exist. Otherwise it tries a Perforce checkout
 * of the input and then passes both paths and any version to SceneUpdater.
 */
using SceneUpdaterLib;
using ArgParserLib;
using System;
using System.IO;
using System.Diagnostics;

namespace SceneUpdaterApp
{
    class Program
    {
        static void Main(string[] args)
        {
            ArgParser argParser = ArgParser.Instance;

            // Input and output are required, while version is optional and defaults to an empty
            // string.
            argParser.AddArgument(new ArgParserLib.ArgDescriptor("input", "i", System.Type.GetType("System.String"),true,"","The file that is to be updated"));
            argParser.AddArgument(new ArgParserLib.ArgDescriptor("output", "o", System.Type.GetType("System.String"),true,"","The updated file output"));
            argParser.AddArgument(new ArgParserLib.ArgDescriptor("version", "v", System.Type.GetType("System.String"),false,"","(Optional) The version to update to, otherwise update to the latest version"));
        
                    try
                    {
                        // Only the missing-required exception is handled here, by printing its
                        // message and returning before any file work.
                        argParser.Run(args);
                    }
                    catch(ArgParserMissingRequiredException e)
                    {
                        Console.Write("Argument error: " + e.Message);
                        return;
                    }


                    Argument inputFilenameArg = argParser.GetArgument("input");
                    Argument outputFilenameArg = argParser.GetArgument("output");
                    Argument versionArg = argParser.GetArgument("version");


                    if (!File.Exists(inputFilenameArg.Value.ToString()))
                    {
                        Console.Write("Error: input file doesn't exist.\n");
                    }
                    else
                    {

                        try
                        {
                            // Quotes are stripped from the path so it can be wrapped in quotes as
                            // one argument. The process is not awaited, and if launching p4
                            // throws, the error is ignored so the conversion still runs.
                            Process.Start("p4", "edit \"" + inputFilenameArg.Value.ToString().Replace("\"", "") + "\"");
                            Console.Write("Perforce: Check out " + inputFilenameArg.Value.ToString());
                        }
                        catch
                        {
                        }


                        SceneUpdater sceneUpdater = new SceneUpdater((string)inputFilenameArg.Value, (string)outputFilenameArg.Value); 
             

                
                        try
                        {
                            
                            // Found tells an explicit version apart from the empty default, and
                            // trimming removes stray spaces.
                            if(versionArg.Found)
                            {
                                string version = (string)versionArg.Value;
                                version = version.Trim();
                                sceneUpdater.Convert(version);
                            }
                            else
                            {
                                sceneUpdater.Convert();
                            }
                            
                        }
                        catch (System.SystemException e)
                        {
                            Console.Write("Error: " + e.Message);
                        }

                    } 
        }   
    }
}
