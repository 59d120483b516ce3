/*
 * A shared map button that forwards press and release to whichever MapRandomEvent last called
 * Init. It has an optional progress bar, which Init resets to empty.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class EventInteractionButton : MonoBehaviour {
    public GameObject progressBar;
    public Image progressBarFill;
    MapRandomEvent mapEvent;

    public void Init(MapRandomEvent _activeEvent,  bool hasProgressBar) {
        gameObject.SetActive(true);
        mapEvent = _activeEvent;
        if (hasProgressBar) {
            progressBar.gameObject.SetActive(true);
            progressBarFill.fillAmount = 0;
        } else {
            progressBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// progress is a fill fraction; callers pass elapsed gather time divided by gather time.
    /// </summary>
    public void SetProgress(float progress) {
        progressBarFill.fillAmount = progress;
    }

    public void OnBtnDown() {
        mapEvent.OnMouseDown();
    }
    public void OnBtnUp() {
        mapEvent.OnMouseUp();
    }
}
