using System;
using System.IO;

using Home.Core.CommandLine;

namespace SceneEditor
{
  static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
      // Process command line parameters
      string[] commandLineArguments = System.Environment.GetCommandLineArgs();
      // With no arguments beyond the executable, a new empty scene opens.
      if (commandLineArguments.Length > 1) {
        CommandLineFramework framework = new CommandLineFramework();
        framework.Arguments.Register(0, "CallingExecutable", "CallingExecutable");
        Option testingOption = new Option("t", "testing", true);
        framework.Options.Register(testingOption);
        bool testingRun = false;
        try {
          framework.Run(commandLineArguments);
          if (testingOption.HasValue) {
            //Instead of showing application user interface, only load scene in testing mode
            testingRun = true;
            LevelEditorApplication.Run(ApplicationMode.Testing, testingOption.Value);
            // Return so the normal editor never starts in testing mode.
            return;
          }
        }
        catch when (!testingRun) {
          // Continue with normal application start
        }

        // Index 1 is the first real argument, since GetCommandLineArgs puts the executable path at
        // index 0. If testing was not given or parsing threw, this argument is treated as a scene
        // path.
        string filename = commandLineArguments[1];
        if (File.Exists(filename)) {
          LevelEditorApplication.Run(ApplicationMode.OpenSceneFile, filename);
          return;
        }
      }

      // Also reached when the argument names no existing file.
      LevelEditorApplication.Run(ApplicationMode.NewScene, "");
    }
  }
}
