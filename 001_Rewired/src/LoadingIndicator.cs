using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// "Loading..."/"Saving..." overlay drawn above every scene. It survives scene loads, so it can be
/// shown right before SceneManager.LoadScene and hidden by the next scene.
/// </summary>
public class LoadingIndicator : SingletonTemplate<LoadingIndicator>
{
    private TextMeshProUGUI label;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        gameObject.AddComponent<Canvas>().sortingOrder = short.MaxValue;
        label = gameObject.AddComponent<TextMeshProUGUI>();
        label.enabled = false;
    }

    /// <summary>
    /// A time of -1 keeps the text up until Hide; a positive time hides it after that many
    /// real-time seconds, even while the game is paused.
    /// </summary>
    public static void Show(string text, float time = -1f)
    {
        LoadingIndicator indicator = instance;
        indicator.StopAllCoroutines();
        indicator.label.text = text;
        indicator.label.enabled = true;
        if (time > 0)
        {
            indicator.StartCoroutine(indicator.HideAfter(time));
        }
    }

    public static void Hide()
    {
        LoadingIndicator indicator = instance;
        indicator.StopAllCoroutines();
        indicator.label.enabled = false;
    }

    private IEnumerator HideAfter(float time)
    {
        yield return new WaitForSecondsRealtime(time);
        label.enabled = false;
    }
}
