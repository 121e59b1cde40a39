// Stand-in for the "Google Universal Analytics for Unity" plugin: records each hit in Hits and logs it
// ("analytics: ..."); nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public class GoogleUniversalAnalytics
{
	public enum HitType
	{
		Appview
	}

	static GoogleUniversalAnalytics instance;

	public bool analyticsDisabled;
	public readonly List<string> Hits = new List<string>();	// e.g. "screen Intro_Start", "event Level/Completed/1/3"
	string hit;	// the hit built by beginHit and add*, sent by sendHit

	public static GoogleUniversalAnalytics Instance
	{
		get
		{
			if (instance == null)
				instance = new GoogleUniversalAnalytics();
			return instance;
		}
	}

	public void sendAppScreenHit(string screenName)
	{
		Record("screen " + screenName);
	}

	// "event category/action[/label][/value]": a null label and a value of -1 are left out.
	public void sendEventHit(string category, string action, string label = null, int value = -1)
	{
		string line = "event " + category + "/" + action;
		if (label != null)
			line += "/" + label;
		if (value != -1)
			line += "/" + value;
		Record(line);
	}

	public void beginHit(HitType type)
	{
		hit = "hit " + type;
	}

	public void addContentDescription(string description)
	{
		hit += " content=" + description;
	}

	public void addSessionControl(bool start)
	{
		hit += start ? " session=start" : " session=end";
	}

	public void sendHit()
	{
		Record(hit);
		hit = null;
	}

	void Record(string line)
	{
		Hits.Add(line);
		Engine.Log("analytics: " + line);
	}
}
