namespace Mem.Extensions
{
	/// <summary>
	/// Extension methods of the Mem library. SnowboardEffects imports the namespace but calls none of them
	/// (SetActiveRecursively is GameObject's own), so none are kept here.
	/// </summary>
	public static class GameObjectExtensions
	{
	}
}
