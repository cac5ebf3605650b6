// Stand-in for the Unity engine: Screen, Resolution, QualitySettings, Cursor, Gizmos (draw nothing), ThreadPriority.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

		/// <summary>
		/// The new size is readable at once here, while in Unity the switch happens only after the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	// The stand-in's own: puts the values above back to their start (for Engine.Reset).
	internal static class Settings
	{
		internal static void Reset()
		{
			Screen.SetResolution(1280, 720, false);
			Screen.currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
			QualitySettings.vSyncCount = 1;
			Cursor.visible = true;
			Gizmos.color = Color.white;
		}
	}

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
}
