/*
 * Starts loading the scene named "Main scene" asynchronously when this object starts, and copies
 * the load operation's progress into the progress bar's fill amount on every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
    public MicroTown.ProgressBar progressBar;

    private AsyncOperation _loadSceneOperation;

    private void Start()
    {
        progressBar.fillAmount = 0;
        _loadSceneOperation = SceneManager.LoadSceneAsync("Main scene");
        _loadSceneOperation.completed += OnDone;
    }


    private void Update()
    {
        // Start runs before the first Update, so the operation read here has already been created.
        progressBar.fillAmount = _loadSceneOperation.progress;
    }

    private void OnDone(AsyncOperation asyncOperation)
    {
    }
}
