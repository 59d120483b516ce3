/*
 * Singleton that fades a full-size Image from one alpha to another with DOTween. Fade reparents
 * the fader under the given RectTransform, stretches it to fill, and sets the start alpha and
 * click blocking. The tween runs on independent update, so it ignores Time.timeScale. On
 * completion it clears click blocking and invokes the callback. FadeNormalCallback wraps a plain
 * delegate in a UnityEvent.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class Fader : SingletonTemplate<Fader>
{
    Image faderImage;

    public delegate void OnFadeDone();
    
    public void SetColor(Color color)
    {
        // setupFader gets or adds the Image on first use, so SetColor and Fade work before
        // anything else has run.
        setupFader();
        faderImage.color = color;
    }

    public void FadeNormalCallback(RectTransform parent, float initialAlpha, float finalAlpha, float time, bool blockClicks, OnFadeDone onFadeDone)
    {
        UnityEvent ev = new UnityEvent();
        ev.AddListener(() => {
          onFadeDone();
        });
        Fade(parent, initialAlpha, finalAlpha, time, blockClicks, ev);
    }

    public void Fade(RectTransform parent, float initialAlpha, float finalAlpha, float time, bool blockClicks, UnityEvent onFadeDone)
    {
        setupFader();
        // Zero-to-one anchors with zero offsets make the image cover the new parent exactly.
        base.gameObject.transform.SetParent(parent);
        faderImage.rectTransform.anchorMin = Vector2.zero;
        faderImage.rectTransform.anchorMax = Vector2.one;
        faderImage.rectTransform.offsetMax = Vector2.zero;
        faderImage.rectTransform.offsetMin = Vector2.zero;
        faderImage.rectTransform.localScale = Vector3.one;
        faderImage.raycastTarget = blockClicks;
        // Only alpha is reset, so a color set through SetColor carries into the fade.
        faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, initialAlpha);
        faderImage.DOFade(finalAlpha, time).SetUpdate(isIndependentUpdate: true).OnComplete(() => {
            // Click blocking lasts only while the tween runs, even when fading to fully opaque.
            faderImage.raycastTarget = false;
            if(onFadeDone != null) {
                onFadeDone.Invoke();
            }
        });
    }

    void setupFader()
    {
        if(faderImage == null) {
            faderImage = GetComponent<Image>();
            if(faderImage == null) {
                faderImage = base.gameObject.AddComponent<Image>();
            }
            // A new fader starts out not blocking clicks.
            faderImage.raycastTarget = false;
        }
    }
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
