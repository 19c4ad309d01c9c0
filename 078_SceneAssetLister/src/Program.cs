/*
 * Lists the assets referenced by .mdl files under the search root into an XML file, or prints help
 * when given no arguments.
 */
namespace SceneAssetLister
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Options.PrintHelp();
                return;
            }

            // Must run first, because the record gathering reads Verbose and IgnoreTypes from this
            // shared static instance.
            Options.Opts.ProcessCommandLine(args);

            AssetRecords recs = new AssetRecords();
            recs.AddMdlFilesUnder(Options.Opts.SearchRoot);

            recs.WriteFile(Options.Opts.OutputFile);

        }

    }
}
