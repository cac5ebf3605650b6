// Stand-in for the Unity engine: UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }

		// Root objects of the scene in creation order, inactive ones included (not DontDestroyOnLoad ones).
		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			foreach (GameObject g in Engine.objects)
				if (!g.destroyed && !g.prefab && !g.keep && g.tr.parent == null) rootGameObjects.Add(g);
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

		// Takes effect at the end of the current frame.
		public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);

		// Done at the end of the frame (held there while allowSceneActivation is false).
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.RequestLoadAsync(sceneName);
	}
}
