// Plain stand-in for the publisher's Hub SDK (HubBinding): the copy is not cracked, the hub button is never shown,
// and the download check completes and succeeds as soon as it is asked for. The check's state lives on a hidden
// object, so EngineLoop.Reset (a new run) forgets it like a new process would.
using UnityEngine;

public static class HubBinding
{
	const int RESULT_OK = 0;
	const int RESULT_NOT_STARTED = -1;

	static GameObject downloadCheckState;

	public static void initializeHub(int hubId)
	{
	}

	// the flag's meaning is not known from the callers; it changes nothing here
	public static void downloadCheck(bool flag)
	{
		if (downloadCheckState == null)
		{
			downloadCheckState = new GameObject("HubBinding");
			Object.DontDestroyOnLoad(downloadCheckState);
		}
	}

	public static bool downloadCheckStarted()
	{
		return downloadCheckState != null;
	}

	public static bool downloadCheckComplete()
	{
		return downloadCheckState != null;
	}

	public static bool downloadCheckSuccess()
	{
		return downloadCheckState != null;
	}

	public static int downloadCheckResult()
	{
		return downloadCheckState != null ? RESULT_OK : RESULT_NOT_STARTED;
	}

	public static bool isCracked()
	{
		return false;
	}

	public static void showHubButton(bool show)
	{
	}
}
