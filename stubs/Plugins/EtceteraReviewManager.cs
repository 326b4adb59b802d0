// Plain stand-in for Prime31's Etcetera event manager (EtceteraReviewManager): the event a native alert's button
// click arrives through. No native alert is ever shown here, so nothing raises it.
using System;

public static class EtceteraReviewManager
{
	public static event Action<string> alertButtonClicked;
}
