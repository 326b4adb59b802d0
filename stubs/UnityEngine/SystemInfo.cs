// Plain stand-in for Unity's SystemInfo (a fixed mid-range Android phone), written from the game's calls.
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "SummitX Stand-in Phone"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static string processorType { get { return "ARMv7 VFPv3 NEON"; } }
		public static int processorCount { get { return 4; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static int graphicsDeviceID { get { return 1; } }
		public static int graphicsDeviceVendorID { get { return 1; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0"; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int graphicsPixelFillrate { get { return 2000; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsVertexPrograms { get { return true; } }
	}
}
