// Stand-in for the Flurry Analytics Unity wrapper: records each event in Events and logs it ("flurry: ...").
using System.Collections.Generic;
using UnityEngine;

public class FlurryAnalytics
{
	static FlurryAnalytics instance;

	public readonly List<string> Events = new List<string>();

	public static FlurryAnalytics Instance()
	{
		if (instance == null)
			instance = new FlurryAnalytics();
		return instance;
	}

	public void LogEvent(string eventName)
	{
		Events.Add(eventName);
		Engine.Log("flurry: " + eventName);
	}
}
