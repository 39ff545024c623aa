// Stand-in for the maker's app helper around Firebase analytics and the ad network, neither of
// which is here: it keeps and logs each event, and records the banners and interstitials shown.
using System.Collections.Generic;
using UnityEngine;

public class TORREREN_AppHelper : MonoBehaviour
{
	static TORREREN_AppHelper instance;

	public List<string> events = new List<string>();
	public bool initialized;
	public bool bannerTop;
	public bool bannerBottom;
	public int interstitials;

	public static TORREREN_AppHelper Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("TORREREN_AppHelper").AddComponent<TORREREN_AppHelper>();
				DontDestroyOnLoad(instance);
			}
			return instance;
		}
	}

	public void Init()
	{
		initialized = true;
	}

	public void FB_LogEvent(string name)
	{
		events.Add(name);
		Debug.Log("event " + name);
	}

	public void FB_LogEvent(string name, string parameter, string value)
	{
		FB_LogEvent(name + " " + parameter + "=" + value);
	}

	public void FB_LogEvent(string name, string parameter, int value)
	{
		FB_LogEvent(name + " " + parameter + "=" + value);
	}
}

/// <summary>The same helper under its other name.</summary>
public class GOS_AppHelper : TORREREN_AppHelper {}
