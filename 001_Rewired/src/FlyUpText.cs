/*
 * Shows a pooled floating label with an optional icon, made to rise and fall back under gravity,
 * then fade out and recycle itself. Init sets the text, icon and starting velocity. OnEnable
 * resets the timer, so each reuse from the pool restarts the animation. Update runs on unscaled
 * time, so the label keeps moving while Time.timeScale is zero. At the end it calls the optional
 * callback before returning the object to IxnenexPoolManager.
 */
using UnityEngine;
using UnityEngine.Assertions;

using System;
using UnityEngine.UI;
using TMPro;

public class FlyUpText : MonoBehaviour {

	private const float BASE_TEXT_SPEED = 12f;
	private static readonly float DISAPPEARANCE_TIME = 1.5f;
	/// <summary>
	/// 1.5 * 4/5 gives 1.2 seconds, so the fade covers the last 0.3 seconds.
	/// </summary>
	private static readonly float DISAPPEAR_BOUNDARY = DISAPPEARANCE_TIME * 4/5;
	public Image resourceImage;
	public TextMeshProUGUI rText;
	public Color originalColor;

	public delegate void OnComplete();

	OnComplete onComplete;

	const float REDUCTION_RATIO = 1.75f;
 
	Vector3 moveDistance;

	float t;

	void OnEnable() {
		t = 0;
	}

	void Update () {
		t += Time.unscaledDeltaTime;

		transform.Translate(moveDistance * Time.unscaledDeltaTime * 5);

		// Vertical velocity drops by 12 * 1.75 = 21 units per second. With fixedSpeed, 12 reaches
		// zero after about 0.57 seconds, and then the label falls.
		moveDistance = new Vector3(moveDistance.x, moveDistance.y - Time.unscaledDeltaTime * BASE_TEXT_SPEED * REDUCTION_RATIO);

		if(t > DISAPPEAR_BOUNDARY) {
			resourceImage.color = new Color(1, 1, 1, Mathf.SmoothStep(1f, 0f, (t - DISAPPEAR_BOUNDARY) / (DISAPPEARANCE_TIME - DISAPPEAR_BOUNDARY)));
			rText.color = new Color(originalColor.r, originalColor.g, originalColor.b, Mathf.SmoothStep(1f, 0f, (t - DISAPPEAR_BOUNDARY) / (DISAPPEARANCE_TIME - DISAPPEAR_BOUNDARY)));
		}
				
		if(t > DISAPPEARANCE_TIME) {
			if(onComplete != null)
				onComplete();
			IxnenexPoolManager.Return(gameObject);
		}
	}

	public void Init (string value, Sprite image, bool fixedSpeed = false, OnComplete _onComplete = null){
		onComplete = _onComplete;

		resourceImage.sprite = image;
		resourceImage.color = new Color(1,1,1,1);
		if (image == null) {
			resourceImage.enabled = false;
		}
		else {
			resourceImage.enabled = true;
		}

		rText.text = value;
        // Places the text 4 units to the right of the icon's width.
        rText.rectTransform.anchoredPosition = new Vector2 (resourceImage.rectTransform.sizeDelta.x + 4, rText.rectTransform.anchoredPosition.y);

        rText.color = new Color(originalColor.r, originalColor.g, originalColor.b, 1);

        if (fixedSpeed) {
			moveDistance = new Vector3 (0, BASE_TEXT_SPEED);
		}
		else {
			moveDistance = new Vector3(UnityEngine.Random.Range(0,0), UnityEngine.Random.Range(BASE_TEXT_SPEED, 15));
		}	
	}
}
