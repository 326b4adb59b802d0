using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's analytics: events and screen views go to the analytics services (Flurry, Localytics).
/// Here the service is a plain stand-in that writes each event to the log.
/// </summary>
public static class Analytics
{
	private static bool localyticsStarted;
	private static bool flurryStarted;

	public static void StartLocalyticsSession(string appKey)
	{
		if (localyticsStarted)
		{
			return;
		}
		localyticsStarted = true;
		Send("Analytics: Localytics session started");
	}

	public static void StartFlurrySession(string apiKey)
	{
		if (flurryStarted)
		{
			return;
		}
		flurryStarted = true;
		Send("Analytics: Flurry session started");
	}

	public static void Event(string eventName)
	{
		Send("Analytics.Event " + eventName);
	}

	public static void Event(string eventName, string value)
	{
		Send("Analytics.Event " + eventName + " " + value);
	}

	public static void Event(string eventName, Dictionary<string, string> parameters)
	{
		StringBuilder line = new StringBuilder("Analytics.Event " + eventName + " {");
		if (parameters != null)
		{
			bool first = true;
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				if (!first)
				{
					line.Append(", ");
				}
				first = false;
				line.Append(pair.Key).Append('=').Append(pair.Value);
			}
		}
		line.Append('}');
		Send(line.ToString());
	}

	public static void Screen(string screenName)
	{
		Send("Analytics.Screen " + screenName);
	}

	/// <summary>
	/// Which fifth of [0, max] value falls in, as a label: "0-14", "14-28", ... and "56+" for the top fifth and above.
	/// </summary>
	public static string FiveBucketRange(float value, float max)
	{
		if (max <= 0f)
		{
			return "0";
		}

		float step = max / 5f;
		int bucket = Mathf.Clamp(Mathf.FloorToInt(value / step), 0, 4);
		string low = Number(step * bucket);
		if (bucket == 4)
		{
			return low + "+";
		}
		return low + "-" + Number(step * (bucket + 1));
	}

	/// <summary>
	/// Log callback (debug builds): errors and exceptions are reported as an analytics event.
	/// </summary>
	public static void HandleLog(string condition, string stackTrace, LogType type)
	{
		if (type != LogType.Error && type != LogType.Exception && type != LogType.Assert)
		{
			return;
		}
		Dictionary<string, string> error = new Dictionary<string, string>();
		error.Add("type", type.ToString());
		error.Add("message", condition);
		Event("Error", error);
	}

	private static string Number(float f)
	{
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}

	// the analytics service stand-in: one log line per call (a normal log line, which HandleLog ignores)
	private static void Send(string line)
	{
		Util.DebugLog(line);
	}
}
