/*
 * Routes each listed button's click by its name: one prefix hides the window, another increments
 * the office counter on the tagged back-scene object, and any other name starts an async scene
 * load. The load keeps scene activation off while a coroutine passes progress to the loading
 * screen, then activates the scene and hides the loading screen.
 */
using UnityEngine;
using System.Collections;

public class DummyWindow : BaseWindow {
    public UIButton[] bts;
    public LoadScreenController Loading;
    private AsyncOperation loadLevel;

    protected override void Start() {
        base.Start();
        foreach (UIButton bt in bts) {
            EventDelegate.Add(bt.onClick, HandleClick);
        }
    }

    void HandleClick() {        
        string n = UIButton.current.name;
        // The more specific prefix "kies_freeplay_plus" must be tested before "kies_freeplay",
        // which it also starts with.
        if (n.IndexOf("OONews")==0) {
            Hide();
        } else if (n.IndexOf("kies_freeplay_plus") == 0) {
            GameObject go = GameObject.FindGameObjectWithTag("BackSceneControl");
            if (go != null) {
                OfficeController oc = go.GetComponent<OfficeController>();
                oc.CurrentOffice++;
            }
        } else if (n.IndexOf("kies_freeplay") == 0) {
            DoLoadLevel("freeplay_kies01");
        } else {
            DoLoadLevel(n);
        }
    }

    void DoLoadLevel(string n) {
        iTweenPath.paths.Clear();

        Loading.Show();
        loadLevel = Application.LoadLevelAsync(n);
        // With activation held back, Unity stops the load at progress 0.9, so the coroutine's loop
        // ends there and activation is then allowed.
        loadLevel.allowSceneActivation = false;
        StartCoroutine(HideLoadingScreen());
    }

    IEnumerator HideLoadingScreen() {
        while (loadLevel.progress < 0.9f) {
            Loading.Progress = loadLevel.progress;

            yield return new WaitForEndOfFrame();
        }

        Loading.Progress = 0.9f;
        yield return new WaitForEndOfFrame();

        loadLevel.allowSceneActivation = true;
        yield return new WaitForEndOfFrame();

        Loading.Progress = 1;
        yield return new WaitForEndOfFrame();

        Loading.Hide();
    }
}
