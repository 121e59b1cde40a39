// The host that stands in for Unity's player: reads commands from standard input, one a line, and prints what
// each gives. Usage: dotnet run --project host -- [--prefs FILE] [--screen WxH]
using System;
using System.Globalization;

public static class Program
{
	public static int Main(string[] args)
	{
		string prefs = "playerprefs.txt";
		int width = 1024, height = 768;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs" && i + 1 < args.Length)
				prefs = args[++i];
			else if (args[i] != "--screen" || i + 1 == args.Length || !Size(args[++i], out width, out height))
			{
				Console.Error.WriteLine("usage: NinjaHost [--prefs FILE] [--screen WxH]");
				return 2;
			}
		}
		Host host = Host.Start(prefs, width, height);
		Console.Write(host.Opening);
		string line;
		while (!host.Stopped && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Console.Write(host.Run(line));
		}
		return 0;
	}

	// "WxH": the device's screen in pixels, two positive whole numbers.
	static bool Size(string text, out int width, out int height)
	{
		string[] parts = text.Split('x');
		width = height = 0;
		return parts.Length == 2
			&& int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out width) && width > 0
			&& int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out height) && height > 0;
	}
}
