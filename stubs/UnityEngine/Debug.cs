// Stand-in for the Unity engine: Debug (messages go to Engine.LogHandler; lines are not drawn).
namespace UnityEngine
{
	public static class Debug
	{
		static string Text(object message) => message == null ? "Null" : message.ToString();

		public static void Log(object message) => Engine.LogHandler?.Invoke(Text(message));
		/// <summary>
		/// The context is dropped here; Unity uses it to point at the object in the editor.
		/// </summary>
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Engine.LogHandler?.Invoke("Warning: " + Text(message));
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Engine.LogHandler?.Invoke("Error: " + Text(message));
		public static void LogError(object message, Object context) => LogError(message);
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}
}
