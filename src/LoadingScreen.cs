/*
 * Keeps a single instance alive across scene loads and fades its loading and saving canvas groups
 * through static methods. ShowLoading starts a coroutine that spins the loading icon while
 * asyncOperation is set and unfinished. HideLoading clears asyncOperation, which ends that loop.
 * asyncOperation must be assigned before ShowLoading is called; if it is still null, the loop
 * exits at once and the icon never spins.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class LoadingScreen : MonoBehaviour {
    static LoadingScreen instance;

    static CanvasGroup canvasGroupLoading;
    static CanvasGroup canvasGroupSaving;

    static Image loadingIcon;
    static Image savingIcon;

    public static AsyncOperation asyncOperation;

    static bool shownError;

    void Awake() {
        // A later copy destroys itself and hides the loading screen that is still kept by the
        // first instance, so loading a scene that holds another copy fades the loading screen out.
        if (instance) {
            Destroy(gameObject);
            HideLoading();
            return;
        }
        instance = this;

        canvasGroupLoading = transform.Find("CanvasGroupLoading").GetComponentInChildren<CanvasGroup>();
        canvasGroupLoading.alpha = 0.0f;
        canvasGroupSaving = transform.Find("CanvasGroupSaving").GetComponentInChildren<CanvasGroup>();
        canvasGroupSaving.alpha = 0.0f;

        loadingIcon = canvasGroupLoading.GetComponentInChildren<Image>();
        savingIcon = canvasGroupSaving.GetComponentInChildren<Image>();

        shownError = false;

        // Keeping this object across scene loads keeps the static canvas and icon references valid
        // after a scene change.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Displays the loading screen
    /// </summary>
    public static void ShowLoading() {
        // The missing-instance message is logged only once, because shownError is never reset
        // after it is set.
        if (!InstanceExists()) {
            if (!shownError) {
                Debug.Log("No instance of the loading sreen exists");
            }
            shownError = true;
            return;
        }
        // SetUpdate(true) runs the fade on unscaled time, so it still plays while Time.timeScale
        // is 0.
        canvasGroupLoading.DOFade(1.0f, 0.5f).SetUpdate(true);

        instance.StartCoroutine(LoadingScreenUpdate());
    }

    /// <summary>
    /// Hides the loading screen
    /// </summary>
    public static void HideLoading() {
        if (!InstanceExists()) {
            if (!shownError) {
                Debug.Log("No instance of the loading sreen exists");
            }
            shownError = true;
            return;
        }
        // Clearing the operation lets the spinning loop stop on its next check.
        LoadingScreen.asyncOperation = null;

        canvasGroupLoading.DOFade(0.0f, 0.5f).SetUpdate(true);
    }

    /// <summary>
    /// Displays the saving animation
    /// </summary>
    public static void ShowSaving() {
        if (!InstanceExists()) {
            if (!shownError) {
                Debug.Log("No instance of the loading sreen exists");
            }
            shownError = true;
            return;
        }
        canvasGroupSaving.DOFade(1.0f, 0.5f).SetUpdate(true);
    }

    /// <summary>
    /// Hides the saving animation
    /// </summary>
    public static void HideSaving() {
        if (!InstanceExists()) {
            if (!shownError) {
                Debug.Log("No instance of the loading sreen exists");
            }
            shownError = true;
            return;
        }
        canvasGroupSaving.DOFade(0.0f, 0.5f).SetUpdate(true);
    }

    static IEnumerator LoadingScreenUpdate() {
        while (LoadingScreen.asyncOperation != null && !LoadingScreen.asyncOperation.isDone) {
            RotateLoadingIcon();
            yield return null;
        }
    }

    public static void RotateLoadingIcon() {
        // At 40 degrees per second, the icon makes a full turn every 9 seconds.
        loadingIcon.transform.Rotate(new Vector3(0.0f, 0.0f, 40.0f * Time.deltaTime));
    }

    /// <summary>
    /// Unity's object comparison also treats a destroyed instance as missing.
    /// </summary>
    static bool InstanceExists() {
        if (!instance) {
            return false;
        }
        return true;
    }
}
