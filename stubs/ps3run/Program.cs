// Stand-in for ps3run.exe, the target manager's run tool (the console's SDK, which can't be had
// here): the editors start it as $SN_PS3_PATH/bin/ps3run.exe to load a program (a .self) onto the
// target with its arguments. There is no target: it reports what it would run and appends the
// command line to ps3run.log beside itself.
using System;
using System.IO;

namespace PS3Run
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string line = DateTime.Now.ToString("s") + " " + string.Join(" ", args);
            Console.WriteLine("ps3run: " + string.Join(" ", args));
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ps3run.log");
            File.AppendAllText(log, line + Environment.NewLine);
            return 0;
        }
    }
}
