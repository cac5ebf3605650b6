// Stand-in for the Unity engine: Application.
namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath => Engine.PersistentDataPath;
		/// <summary>
		/// Fixed here; Unity reports the project's version setting.
		/// </summary>
		public static string version => "1.0";
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		public static void Quit() => Engine.QuitRequested = true;
		public static bool CanStreamedLevelBeLoaded(string levelName) => levelName != null && Engine.scenes.ContainsKey(levelName);
	}
}
