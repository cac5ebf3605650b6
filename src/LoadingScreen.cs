/*
 * Loads the scene named by the current save's nextScene asynchronously, replacing all open scenes,
 * with background loading set to low thread priority. If that name cannot be loaded, it falls back
 * to MainMenu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
    string sceneToLoad;

    // Start is called before the first frame update
    void Start()
    {
        sceneToLoad = FPSaveManager.currentSave.nextScene;
        if (!Application.CanStreamedLevelBeLoaded(sceneToLoad))
        {
            sceneToLoad = "MainMenu";
        }

        Application.backgroundLoadingPriority = ThreadPriority.Low;

        StartCoroutine(LoadAsyncScene(sceneToLoad));
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator LoadAsyncScene(string scene)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Single);

        // The coroutine only yields each frame until loading finishes; the progress value is never
        // read.
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
}
