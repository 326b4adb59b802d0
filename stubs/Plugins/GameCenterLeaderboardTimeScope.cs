// Plain stand-in for Prime31's Game Center leaderboard time scope (only the scope the game asks for).
public enum GameCenterLeaderboardTimeScope
{
	AllTime
}
