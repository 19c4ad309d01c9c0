// Stands in for the p4 command line: "p4 <command> <args>" against the Perforce stand-in's depot
// (P4PORT names its folder). A "-i" command reads its form from standard input; "-o" prints one.
using System;
using System.Linq;
using Perforce;

namespace P4CommandLine
{
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                Depot depot = new Depot(Depot.Setting("P4PORT", ""), Depot.Setting("P4USER", Environment.UserName),
                    Depot.Setting("P4CLIENT", Environment.MachineName));
                Result result = depot.Run(args[0], args.Skip(1).ToArray(),
                    args.Contains("-i") ? FormText.Parse(Console.In.ReadToEnd()) : null);
                foreach (var record in result.Records)
                    Console.WriteLine(string.Concat(record.Select(f => "... " + f.Key + " " + f.Value + "\n")));
                result.Messages.ForEach(Console.WriteLine);
                result.Warnings.ForEach(Console.Error.WriteLine);
                if (result.Form != null)
                    Console.Write(FormText.Format(result.Form));
                return 0;
            }
            catch (P4Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
