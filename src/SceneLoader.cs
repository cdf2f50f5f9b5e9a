/*
 * Scene loading as a singleton: synchronous reloads of the active scene, a timed reload that
 * counts down in the GameLog, and additive async load and unload coroutines that record the last
 * loaded scene in sceneName and reference. ReloadSceneCoroutine chains those two, finishing the
 * unload before the load starts.
 */
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine;

public class SceneLoader : Singleton<SceneLoader> {
    public string sceneName;

    private bool isLoading;
    private Scene? reference;
    public SceneLoader() {
    }

    protected override void InitializeOnAwake()
    {
        
    }

    void Start()
    {
    }

    void Update()
    {

    }

    // First test, reload current scene synchronized
    // Second test, while reloading first scene, IU will show message with countdown
    public void ReloadScene(){
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    /// <summary>
    /// Must be run with StartCoroutine; logs a countdown from delay down to 1, one number per
    /// second, e.g. delay 3 logs 3, 2, 1 then reloads. Needs a GameObject named GameLog with a
    /// GameLog component.
    /// </summary>
    public IEnumerator ReloadScene(int delay){
      GameLog gameLog = GameObject.Find("GameLog").GetComponent<GameLog>();
      gameLog.LogEvent("Restarting battle in...");

      for (int i = 0; i < delay; i++) {
          gameLog.LogEvent((delay - i).ToString());
          yield return new WaitForSeconds(1.0f);
      }
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    // metodo para carga sincronica
    public void LoadSceneSync(string sceneName){
      isLoading = true;
      SceneManager.LoadScene(sceneName);
      isLoading = false;
      this.sceneName = sceneName;
      reference = SceneManager.GetSceneByName(sceneName);
      Debug.Log(string.Format("Finished loading scene: {0}", sceneName));
    }

    public IEnumerator LoadScene(string sceneName)
    {
      isLoading = true;
      AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

      // Polls once per frame until the async operation finishes; the scene is loaded alongside
      // those already open, not in place of them.
      while(isLoading){
        if (asyncLoad.isDone) {
          isLoading = false;
          this.sceneName = sceneName;
          reference = SceneManager.GetSceneByName(sceneName);
          Debug.Log(string.Format("Finished loading scene: {0}", sceneName));
        }

        yield return null;
      }

    }

    public IEnumerator UnloadScene(string sceneName){
      bool isUnloading = true;
      AsyncOperation asyncUnload = SceneManager.UnloadSceneAsync(sceneName);

      while (isUnloading){
        if (asyncUnload.isDone) {
          isUnloading = false;
          reference = null;
          this.sceneName = null;
          Debug.Log(string.Format("Finished unloading scene: {0}", sceneName));
        }

        yield return null;
      }
    }
    public IEnumerator ReloadSceneCoroutine(){
      // Copied before unloading because UnloadScene clears sceneName, which LoadScene still needs.
      string scene = string.Copy(this.sceneName);
       yield return StartCoroutine(UnloadScene(scene));
       yield return StartCoroutine(LoadScene(scene));
    }

}
