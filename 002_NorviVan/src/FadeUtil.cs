/*
 * Fades a UI Image from the alpha baseFade to fadeValue with DOTween, ignoring Time.timeScale, and
 * optionally calls back when done. Objects without an Image are left alone.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FadeUtil 
{
	public delegate void BasicCallback();
	
	public static void FadeOutBg(GameObject fader, float duration = .25f, float fadeValue = .5f, float baseFade = 0, BasicCallback callback = null)
	{
		
		Image img = fader.GetComponent<Image>();
		if (img != null)
		{
			img.color = new Color(img.color.r, img.color.g, img.color.b, baseFade);
			if (callback == null)
				img.DOFade(fadeValue, duration).SetUpdate(true);
			else
				img.DOFade(fadeValue, duration).OnComplete(() => callback()).SetUpdate(true);

		}
	}
}
