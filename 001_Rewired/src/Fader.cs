using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// It is a fader that will fade the screen to the given color and for the given duration. 
/// With onFadeDone you get the chance to do some logic once the fade is done.
/// </summary>
public class Fader : SingletonTemplate<Fader>
{
    private Image faderImage;

    /// <summary>
    /// Creates the Image first if needed, so this is safe to call before any fade.
    /// </summary>
    public void SetColor(Color color)
    {
        setupFader();
        faderImage.color = color;
    }

    /// <summary>
    /// One-second fade; fadeIn blocks clicks while the fader comes in.
    /// </summary>
    public void FadeNormalCallback(RectTransform parent, float initialAlpha, float finalAlpha, bool fadeIn, Fader.OnFadeDone FadeDone)
    {
        FadeNormalCallback(parent, initialAlpha, finalAlpha, 1f, fadeIn, FadeDone);
    }

    public void FadeNormalCallback(RectTransform parent, float initialAlpha, float finalAlpha, float time, bool blockClicks, Fader.OnFadeDone onFadeDone)
    {
        UnityEvent evt = new UnityEvent();
        evt.AddListener(delegate { onFadeDone(); });
        Fade(parent, initialAlpha, finalAlpha, time, blockClicks, evt);
    }

    /// <summary>
    /// Reparents the fader and stretches it to fill the parent with zero offsets. Scale is reset
    /// because reparenting can carry over a non-unit scale.
    /// </summary>
    public void Fade(RectTransform parent, float initialAlpha, float finalAlpha, float time, bool blockClicks, UnityEvent onFadeDone)
    {
        setupFader();
        gameObject.transform.SetParent(parent);
        faderImage.rectTransform.anchorMin = Vector2.zero;
        faderImage.rectTransform.anchorMax = Vector2.one;
        faderImage.rectTransform.offsetMax = Vector2.zero;
        faderImage.rectTransform.offsetMin = Vector2.zero;
        faderImage.rectTransform.localScale = Vector3.one;
        // With blockClicks the overlay eats raycasts while fading. On completion it is always
        // turned off again, so clicks are never blocked after the fade.
        faderImage.raycastTarget = blockClicks;

        faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, initialAlpha);        
        // onFadeDone may be null. The tween ignores timeScale, so it also finishes while the game
        // is paused.
        faderImage.DOFade(finalAlpha, time).OnComplete(delegate { faderImage.raycastTarget = false; if (onFadeDone != null) { onFadeDone.Invoke(); } }).SetUpdate(true);
    }

    private void setupFader()
    {
        // Lazy setup: reuses an existing Image or adds one. Raycasts start disabled.
        if (faderImage == null)
        {
            faderImage = GetComponent<Image>();
            if (faderImage == null)
            {
                faderImage = gameObject.AddComponent<Image>();
            }
            faderImage.raycastTarget = false;
        }
    }

    void Start()
    {
        
    }
    
    void Update()
    {
        
    }

    public delegate void OnFadeDone();
}
