// Plain stand-in for Prime31's iCloud plugin (iCloudBinding): iCloud is unavailable, nothing is synchronized.
public static class iCloudBinding
{
	public static bool isiCloudAvailable()
	{
		return false;
	}

	public static bool synchronize()
	{
		return false;
	}
}
