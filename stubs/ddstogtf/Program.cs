// Stand-in for the console texture converter ddstogtf.exe (DDS to the console's GTF format), which
// no registry serves. Called as `ddstogtf -o <out.gtf> <in.dds>`, it checks that the input is a DDS
// file and writes its bytes unchanged to the output: it converts nothing.
using System;
using System.IO;

static class Program
{
	static int Main(string[] args)
	{
		if (args.Length != 3 || args[0] != "-o")
		{
			Console.Error.WriteLine("usage: ddstogtf -o <out.gtf> <in.dds>");
			return -1;
		}
		byte[] data = File.ReadAllBytes(args[2]);
		if (data.Length < 4 || data[0] != 'D' || data[1] != 'D' || data[2] != 'S' || data[3] != ' ')
		{
			Console.Error.WriteLine(args[2] + " is not a DDS file");
			return -1;
		}
		File.WriteAllBytes(args[1], data);
		Console.WriteLine("wrote " + args[1]);
		return 0;
	}
}
