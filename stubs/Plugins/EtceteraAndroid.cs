// Stand-in for Prime31's Etcetera for Android (old build, global namespace): the review prompt is not shown;
// each request is recorded in Prompts as "title / message" and logged ("review prompt: ...").
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
	public static readonly List<string> Prompts = new List<string>();

	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
	{
		string line = title + " / " + message;
		Prompts.Add(line);
		Engine.Log("review prompt: " + line);
	}
}
