/// <summary>
/// Eight message kinds: four Chat-prefixed and four PvP ones, numbered 0 to 7.
/// </summary>
public enum ChatType
{
	ChatLocalMessage,
	ChatForeignMessage,
	ChatSystemMessage,
	ChatPreFormatted,
	PvP01Message,
	PvP02Message,
	PvPGeneric,
	PvPPreFormatted,
}
