// Plain stand-in for Unity's Screen (1280x720 by default, settable by the host), written from the game's calls.
namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static bool fullScreen { get; set; } = true;
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; } = true;
	}
}
