using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// The game keeps its state in statics, as Unity scripts do: one start at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A player at the host: a new start of the game on its own prefs file, then commands typed one a line.
public class Play : IDisposable
{
	/// <summary>
	/// Each start gets its own prefs file, so no run sees another's progress. Dispose deletes the
	/// file.
	/// </summary>
	public readonly string PrefsFile = Path.GetTempFileName();
	public readonly Host Host;
	public string Output;

	// prefs: "Key=value" lines saved before the start (an earlier run's progress)
	public Play(params string[] prefs)
	{
		// The prefs are written before the start so the game reads them as saved progress.
		File.WriteAllLines(PrefsFile, prefs);
		Host = Host.Start(PrefsFile);
		Output = Host.Opening;
	}

	// Runs the commands; returns (and keeps in Output) what they printed.
	public string Run(params string[] commands)
	{
		StringBuilder text = new StringBuilder();
		foreach (string command in commands)
		{
			text.Append(Host.Run(command));
		}
		// Output holds only this call's text and replaces the last call's; callers keep their own
		// log to gather more.
		Output = text.ToString();
		return Output;
	}

	// Runs the commands as Run does; none may miss its button or throw.
	public string Checked(params string[] commands)
	{
		string output = Run(commands);
		Assert.DoesNotContain("no visible object", output);
		Assert.DoesNotContain("exception", output);
		return output;
	}

	// How many times the part stands in the text.
	public static int Count(string text, string part)
	{
		// Escaping makes '/', '.' and the like match literally. Matches do not overlap.
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	public void Dispose()
	{
		File.Delete(PrefsFile);
	}
}
