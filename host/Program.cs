// The host that stands in for Unity's player: reads commands from standard input, one a line, and prints what
// each gives. Usage: dotnet run --project host -- [--prefs FILE]
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		string prefs = "playerprefs.txt";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs" && i + 1 < args.Length)
				prefs = args[++i];
			else
			{
				Console.Error.WriteLine("usage: NinjaHost [--prefs FILE]");
				return 2;
			}
		}
		Host host = Host.Start(prefs);
		Console.Write(host.Opening);
		string line;
		while (!host.Stopped && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Console.Write(host.Run(line));
		}
		return 0;
	}
}
