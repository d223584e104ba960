/*
 * Caps the frame rate at 60 and loads localization, then loads GameScene asynchronously in place
 * of the current scene, yielding each frame until loading is done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour {
    private void Start() {
        Application.targetFrameRate = 60;
        Localization.LoadLocalization();

		StartCoroutine(LoadGameScene());
    }
    
    IEnumerator LoadGameScene()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync("GameScene", LoadSceneMode.Single);
        while(!async.isDone){
            yield return null;
        }
    }
}
