// Plain stand-in for Prime31's iOS MediaPlayer plugin (MediaPlayerBinding): there is no iPod music, so none plays.
public static class MediaPlayerBinding
{
	public static bool isiPodMusicPlaying()
	{
		return false;
	}

	public static bool isPlaying()
	{
		return false;
	}
}
