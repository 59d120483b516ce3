/*
 * Toast panel that reports a faction reputation gain. It fades in and tweens a progress bar from
 * the score before to the score after. If a new rank was reached, it swaps the bar for translated
 * rank text and plays a success sound. Awake stores the panel in the static activeFactionPanel,
 * caches all child Image and RawImage components, and hides the object. Update counts unscaled
 * time and closes the panel once showTime has passed while the pointer is not over it. Show stops
 * any running fade, and Close starts one only when none is running, so at most one fade coroutine
 * runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class FactionPanel : MonoBehaviour
{
    public static FactionPanel activeFactionPanel;
    /// <summary>
    /// Seconds since Show, counted in unscaled time so the timer keeps running while timeScale is
    /// 0.
    /// </summary>
    float t = 0f;
    float showTime = 1.5f;
    Coroutine activeCoroutine;
    [HideInInspector]
    public Color normalTextColor;
    [HideInInspector]
    public Color transparentTextColor;
    public TextMeshProUGUI toastText;

    public Image img;
    public Image closeBtn;

    public Image progressBar;
    public TextMeshProUGUI privilegeText;

    public Image[] childImages;
    public RawImage[] childRawImages;

    /// <summary>
    /// Set by the pointer enter and exit handlers; while true, Update does not auto-close the
    /// panel.
    /// </summary>
    bool pointerOver = false;
    public void OnPointerEnter(Image obj)
    {
        pointerOver=true;
    }
    public void OnPointerExit(Image obj)
    {
        pointerOver=false;
    }
    void Awake()
    {
        normalTextColor = toastText.color;
        // Same color with zero alpha, used as the end point of the text fade.
        transparentTextColor = new Color(normalTextColor.r, normalTextColor.g, normalTextColor.b, 0f);
        activeFactionPanel = this;
        childImages = this.GetComponentsInChildren<Image>();
        childRawImages = this.GetComponentsInChildren<RawImage>();
        // While inactive, Update does not run, so the timer only starts counting once Show
        // activates the object.
        this.gameObject.SetActive(false);
    }
    void Start()
    {
    }

    void Update()
    {
        t += Time.unscaledDeltaTime;
        if(t>showTime && !pointerOver)
        {
            Close();
        }
    }

    FactionRelationship.Faction.ReputationIncreaseResult currentResult;
    bool showRankAchievedHeader = false;
    public void Show(string _text, float _showTime, FactionRelationship.Faction.ReputationIncreaseResult _rep, bool _showRankAchievedHeader = true)
    {
        showTime = _showTime;
        showRankAchievedHeader = _showRankAchievedHeader;
        currentResult = _rep;

        this.gameObject.SetActive(true);
        progressBar.transform.parent.gameObject.SetActive(true);
        privilegeText.gameObject.SetActive(false);
        toastText.gameObject.SetActive(true);
        // Resetting the timer means a Show call on a visible panel restarts the countdown.
        t = 0f;
        toastText.text = _text;
        // Stopping a running close fade here keeps it from later deactivating the panel that this
        // Show is reopening.
        if(activeCoroutine != null)
        {
            StopCoroutine(activeCoroutine);
        }
        img.color = new Color(0f,0f,0f,0f);
        // The bar starts at the pre-gain share of the rank requirement; for example, 30 of 100
        // points gives 0.3. AppearCoroutine later tweens it to scoreAfter.
        progressBar.fillAmount = (float)_rep.scoreBefore / (float)_rep.repLevel.pointRequirement;
        activeCoroutine = StartCoroutine(AppearCoroutine());
    }
    public void Close()
    {
        // Close is ignored while any fade is running, including the appear fade. Update keeps
        // calling it every frame until the handle clears, and only then does the fade-out start.
        if(activeCoroutine == null)
            activeCoroutine = StartCoroutine(CloseCoroutine());
    }

    public IEnumerator CloseCoroutine()
    {
        float closeTime = 0f;
        // Alpha goes from 1 to 0 over 0.25 seconds of unscaled time. Progress can overshoot 1 on
        // the last frame, but SmoothStep and Lerp clamp it.
        while(closeTime < 0.25f)
        {
            float delta = Time.unscaledDeltaTime;
            closeTime += delta;
            float progress = closeTime / 0.25f;
            // Every child gets img's color, so the whole panel is tinted white with the shared
            // fading alpha.
            img.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(1f, 0f, progress));
            for(int i = 0; i < childImages.Length; i++)
            {
                childImages[i].color = img.color;
            }
            for(int i = 0; i < childRawImages.Length; i++)
            {
                childRawImages[i].color = img.color;
            }
            toastText.color = Color.Lerp(normalTextColor, transparentTextColor, Mathf.SmoothStep(0f, 1f, progress));
            privilegeText.color = toastText.color;
            if(closeBtn != null)
            {
                closeBtn.color = img.color;
            }
            yield return null;
        }
        // The object is hidden and the handle cleared only after the fade ends, which lets a later
        // Show or Close start a new coroutine.
        gameObject.SetActive(false);
        pointerOver = false;
        activeCoroutine = null;
    }

    public IEnumerator AppearCoroutine()
    {
        float closeTime = 0f;
        while(closeTime < 0.25f)
        {
            float delta = Time.unscaledDeltaTime;
            closeTime += delta;
            float progress = closeTime / 0.25f;
            img.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(0f, 1f, progress));
            for(int i = 0; i < childImages.Length; i++)
            {
                childImages[i].color = img.color;
            }
            for(int i = 0; i < childRawImages.Length; i++)
            {
                childRawImages[i].color = img.color;
            }
            toastText.color = Color.Lerp(transparentTextColor, normalTextColor, Mathf.SmoothStep(0f, 1f, progress));
            privilegeText.color = toastText.color;
            if(closeBtn != null)
            {
                closeBtn.color = img.color;
            }
            yield return null;
        }
        // Clearing the handle here is what lets Update's Close begin the fade-out. The fill tween
        // and the rank sequence are DOTween tweens and run independently of this coroutine.
        activeCoroutine = null;
        progressBar.DOFillAmount((float)currentResult.scoreAfter / (float)currentResult.repLevel.pointRequirement, 0.75f);

        if(currentResult.reachedNewRep)
        {
            Sequence sequence = DOTween.Sequence();
            // The 1 second wait covers the 0.75 second fill tween before the bar is replaced by
            // the rank text.
            sequence.AppendInterval(1f);
            sequence.AppendCallback(new TweenCallback(() => {
                progressBar.transform.parent.gameObject.SetActive(false);
                privilegeText.gameObject.SetActive(true);
                privilegeText.color = toastText.color;
                toastText.gameObject.SetActive(false);
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound, 1f, 1f, 1f, true, false, false, false, 0.1f);
                // With the header, the rank name and description fill the translated format
                // string; without it, the two are simply concatenated.
                if(showRankAchievedHeader)
                    privilegeText.text = String.Format(TranslationHandler.Translate("reputation_rank_achieved"), TranslationHandler.Translate(currentResult.repLevel.relationshipLevelNameKey), TranslationHandler.Translate(currentResult.repLevel.relationshipDescriptionKey));
                else privilegeText.text = TranslationHandler.Translate(currentResult.repLevel.relationshipLevelNameKey) + TranslationHandler.Translate(currentResult.repLevel.relationshipDescriptionKey);
            }));
        }
    }
}
