/*
 * Fading message popup that stays up for a time based on its text length, then closes itself
 * unless the pointer rests on it or autoHide is off. Show sets the text, resets the timer and
 * starts a quarter-second fade-in. Close starts a matching fade-out that deactivates the object
 * when it ends. Only one fade runs at a time: activeCoroutine is non-null while fading, and both
 * Close and the any-button dismissal wait until it clears. All timing uses unscaled time.
 */
using UnityEngine.Assertions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToastPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Shared reference to the last ToastPanel whose Awake ran without ignoreToast set.
    /// </summary>
    public static ToastPanel activeToastPanel;
    float t;
    public bool autoHide = true;
    public bool closing;
    Coroutine activeCoroutine;
    public TextMeshProUGUI toastText;
    private Rewired.Player inputHandler;
    [HideInInspector]public Color normalTextColor, transparentTextColor;

    public Image img, closeBtn;
    public Image[] childImages;
    public RawImage[] childRawImages;
    bool pointerOver;

    const float TOAST_TIME = 1.5f;

    bool scaledTime;
    public bool ignoreToast;

    private void Awake()
    {
        inputHandler = Rewired.ReInput.players.GetPlayer(0);
        normalTextColor = toastText.color;
        transparentTextColor = new Color(normalTextColor.r, normalTextColor.g, normalTextColor.b, 0f);
        if (!ignoreToast) { 
            ToastPanel.activeToastPanel = this;
        }

        childImages = GetComponentsInChildren<Image>();
        childRawImages = GetComponentsInChildren<RawImage>();
        // Starts hidden, so Update does not run until Show activates the object.
        gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Counts up toward TOAST_TIME from the possibly negative starting value set by Show.
        t += Time.unscaledDeltaTime;
        if (autoHide)
        {
            if (t > TOAST_TIME && !pointerOver) //if toast time is reached, close
            {
                Close();
            }
            if (inputHandler.GetAnyButtonDown() && activeCoroutine == null)
                Close();
        }
    }

    public void Show(string _text, bool isGood = false, bool block = false)
    {
        closing = false;
        gameObject.SetActive(true);
        // Integer division gives longer texts a start below zero. For example, 45 characters give
        // t = -3, so the toast lasts about 4.5 seconds. Fewer than 15 characters give 0.
        t = -(_text.Length/15);
        toastText.text = _text;

        // Stopping a running fade lets a new Show interrupt a closing toast and fade in again from
        // transparent.
        if (activeCoroutine != null)
            StopCoroutine(activeCoroutine);
        img.color = new Color(0f, 0, 0f, 0f);
        activeCoroutine = StartCoroutine(AppearCoroutine());
        // Only a blocking toast takes raycasts, and OnPointerEnter copies this flag, so only a
        // blocking toast can be held open by hovering.
        if (block)
            img.raycastTarget = true;
        else
            img.raycastTarget = false;
    }

    public void Close()
    {
        // Ignored while the object is inactive or a fade is running, so a close requested during
        // the fade-in is dropped rather than queued.
        if (gameObject.activeInHierarchy && activeCoroutine == null) //make coroutine
        {
            closing = true;
            activeCoroutine = StartCoroutine(CloseCoroutine());
        }
    }

    public IEnumerator CloseCoroutine()
    {
        float closeTime = 0;

        while (closeTime < 0.25f)
        {
            closeTime += Time.unscaledDeltaTime;
            float t = closeTime / 0.25f;
            img.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(1f, 0f, t));
            for (int i = 0; i < childImages.Length; i++)
                childImages[i].color = img.color;

            for (int i = 0; i < childRawImages.Length; i++)
                childRawImages[i].color = img.color;

            toastText.color = Color.Lerp(normalTextColor, transparentTextColor, Mathf.SmoothStep(0f, 1f, t));
            if (closeBtn != null)
                closeBtn.color = img.color;
            yield return null;
        }

        gameObject.SetActive(false);
        // Clears the hover state so the next Show starts with the auto-hide timer active.
        pointerOver = false;

        activeCoroutine = null;
    }

    public IEnumerator AppearCoroutine()
    {
        float appearTime = 0;

        while (appearTime < 0.25f)
        {
            appearTime += Time.unscaledDeltaTime;
            float t = appearTime / 0.25f;
            img.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(0f, 1f, t));
            for (int i = 0; i < childImages.Length; i++)
                childImages[i].color = img.color;

            for (int i = 0; i < childRawImages.Length; i++)
                childRawImages[i].color = img.color;


            toastText.color = Color.Lerp(transparentTextColor, normalTextColor, Mathf.SmoothStep(0f, 1f, t));
            if (closeBtn != null)
                closeBtn.color = img.color;
            yield return null;
        }

        activeCoroutine = null;
    }

    public void OnPointerExit(PointerEventData eventData)
    {

        pointerOver = img.raycastTarget ? false : false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerOver = img.raycastTarget;
    }
}
