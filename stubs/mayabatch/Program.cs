// Stands in for the modelling program's batch host (mayabatch.exe), which this machine does not have:
// it takes "-file <scene> -script <script>", checks that both files are there and reports them. It
// runs no script and converts nothing.
using System;
using System.IO;

namespace MayaBatch
{
    class Program
    {
        static int Main(string[] args)
        {
            string scene = null, script = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "-file")
                    scene = args[i + 1];
                else if (args[i] == "-script")
                    script = args[i + 1];
            }
            if (scene == null || script == null || !File.Exists(scene) || !File.Exists(script))
            {
                Console.WriteLine("mayabatch stand-in: needs an existing -file <scene> and -script <script>");
                return 1;
            }
            Console.WriteLine("mayabatch stand-in: scene " + scene + ", script " + script + " (no modelling program here: nothing run)");
            return 0;
        }
    }
}
