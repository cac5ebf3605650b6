// Stand-in for the Unity engine: AsyncOperation (a scene load in progress).
namespace UnityEngine
{
	public class AsyncOperation
	{
		internal string scene;
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
