// Plain stand-in for Prime31's Game Center plugin (GameCenterBinding): Game Center is not available here and no
// player is ever authenticated, so scores are not reported and no leaderboard is shown.
public static class GameCenterBinding
{
	public static bool isGameCenterAvailable()
	{
		return false;
	}

	public static void authenticateLocalPlayer()
	{
	}

	public static bool isPlayerAuthenticated()
	{
		return false;
	}

	public static void reportScore(long score, string leaderboardId)
	{
	}

	public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope timeScope, string leaderboardId)
	{
	}
}
