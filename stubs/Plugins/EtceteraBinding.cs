// Plain stand-in for Prime31's Etcetera plugin (EtceteraBinding): there is no web view; the page asked for is logged.
using UnityEngine;

public static class EtceteraBinding
{
	public static void showWebPage(string url)
	{
		Debug.Log("EtceteraBinding.showWebPage: " + url + " (no web view here)");
	}
}
