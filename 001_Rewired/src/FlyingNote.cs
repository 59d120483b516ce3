/*
 * Animates a pooled note sprite with a matching outline. The note drifts upward while swaying
 * sideways, fades during its last half second, and then returns itself to the pool. OnEnable picks
 * a random variation. Init can replace it with a chosen index.
 */
using System;
using UnityEngine;

public class FlyingNote : MonoBehaviour
{
	public Sprite[] variations;
	public Sprite[] outlineVariations;

	public SpriteRenderer sr, outlineSr;

	float lifeTime;
	const float NOTE_LIFETIME = 1.5f;
	const float DISAPPEARANCE_BORDER = 1;

	void OnEnable()
	{
		int selected = UnityEngine.Random.Range(0, variations.Length);
		sr.sprite = variations[selected];
		// The same index is used for both arrays, so outlineVariations must be at least as long as
		// variations.
		outlineSr.sprite = outlineVariations[selected];
		
		lifeTime = 0;
	}

	public void Init(Color color, int spriteIndex)
	{
		sr.color = color;
		outlineSr.color = Color.white;

		// -1 = random
		if(spriteIndex != -1 && variations.Length > spriteIndex)
		{
			sr.sprite = variations[spriteIndex];
			outlineSr.sprite = outlineVariations[spriteIndex];
		}
	}

	void Update()
	{
		// Moves 40 units up per second and sways sideways with a sine wave. This uses scaled time,
		// so it pauses with Time.timeScale.
		transform.Translate(Mathf.Sin(lifeTime * 5) * 5 * Time.deltaTime, 40 * Time.deltaTime, 0);
		lifeTime += Time.deltaTime;

		if (lifeTime > DISAPPEARANCE_BORDER)
		{
			float progress = (lifeTime - DISAPPEARANCE_BORDER) / (NOTE_LIFETIME - DISAPPEARANCE_BORDER);
			// Alpha falls on a quadratic curve. At 1.25 seconds progress is 0.5 and alpha is 0.75.
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 1 - (progress * progress));
			outlineSr.color = new Color(1,1,1, 1 - (progress * progress));
		}

		if (lifeTime > NOTE_LIFETIME)
		{
			IxnenexPoolManager.Return(gameObject);
		}
	}
}
