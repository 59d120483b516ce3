/*
 * Fades a UI Image's alpha with a DOTween tween: FadeOutBg first snaps the alpha to baseFade, then
 * tweens it to fadeValue over duration. SetUpdate(true) keeps the fade running while
 * Time.timeScale is zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FadeUtil
{
    public static void FadeOutBg(GameObject fader, float duration = 0.25f, float fadeValue = 0.5f, float baseFade = 0f, BasicCallback callback = null)
    {
        Image image = fader.GetComponent<Image>();
        // With no Image on the object nothing happens, and the callback is never called.
        if (image != null)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, baseFade);
            if (callback == null)
            {
                image.DOFade(fadeValue, duration).SetUpdate(true);
            }
            else
            {
                image.DOFade(fadeValue, duration).OnComplete(delegate { callback(); }).SetUpdate(true);
            }
        }
    }    

    public delegate void BasicCallback();
}
