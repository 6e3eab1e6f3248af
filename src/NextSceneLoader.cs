/*
 * Starts loading a scene asynchronously with activation held back, and lets it activate once
 * loading has reached 0.9 and the splash screen is no longer showing. It also sets a 60
 * frames-per-second target and turns off multi-touch for the app.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NextSceneLoader : MonoBehaviour
{
    public string sceneToLoad;

    private AsyncOperation sceneLoading;

    private bool readyForStart;

    public float timeToCheckSplashAndLoad = 0.1f;

    void Awake()
    {
        Application.targetFrameRate = 60;
        
        Input.multiTouchEnabled = false;
    }
    
    void Start()
    {
        sceneLoading = SceneManager.LoadSceneAsync(sceneToLoad);
        
        // While activation is disabled, progress stops at 0.9, which is why the waiter below waits
        // for that value.
        sceneLoading.allowSceneActivation = false;
        
        StartCoroutine(LoadSceneWaiter());
    }

    void Update()
    {
        // Checked every frame, so activation waits for both the finished load and the end of the
        // splash screen.
        if (readyForStart && !Application.isShowingSplashScreen)
        {
            sceneLoading.allowSceneActivation = true;
        }
    }
    
    IEnumerator LoadSceneWaiter()
    {
        while (sceneLoading.progress < 0.9f)
        {
            // Progress is polled at this interval rather than every frame.
            yield return new WaitForSeconds(timeToCheckSplashAndLoad);
        }

        readyForStart = true;
    }
}
