/*
 * Reveals a string one character per delay step on whichever text component is assigned, playing a
 * tick sound as it goes and pausing longer after punctuation. Init sets the text and options, and
 * Update then advances on the accumulated frame time. About half a second after the last character
 * appears, it can deactivate the object, invoke a callback, or both.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class GraduallyFillingText : MonoBehaviour {
	private int activeSymbol = 0;
	private string plannedText;
	private float lastCharPostedTime = 0f;
	private float charDelay = 0.0625f;
	private float defaultCharDelay = 0.0625f;

	public TextMeshProUGUI message;
	public TextMeshPro messageOnSprite;

	private bool disableOnDone;

	public delegate void OnDone();
	private OnDone onDone;

	public GraduallyFillingText opposingText;

	public void Init(string _plannedText, bool _disableOnDone = false, OnDone _onDone = null, float _charDelay = 0.0625f) {
		activeSymbol = 0;
		plannedText = _plannedText;
		SetText("");
		charDelay = _charDelay;

		disableOnDone = _disableOnDone;
		onDone = _onDone;
	}

	void AddToText(char c) {
		if (message != null) message.text += c;
		else if (messageOnSprite != null) messageOnSprite.text += c;
	}

	void SetText(string txt) {
		if (message != null) message.text = txt;
		else if (messageOnSprite != null) messageOnSprite.text = txt;
	}

	void Update() {
		if (plannedText != null && activeSymbol < plannedText.Length) {
			lastCharPostedTime += Time.deltaTime;
			// Several characters can post in one frame when a long frame leaves the accumulator
			// above several delays.
			while (lastCharPostedTime > charDelay && activeSymbol < plannedText.Length) {
				AddToText(plannedText[activeSymbol]);
				if (activeSymbol % 12 % 3 == 0 && charDelay == defaultCharDelay) SoundManager.PlaySFX("text-tick-2");
				else if (activeSymbol % 12 % 4 == 0) SoundManager.PlaySoundEffectForObject("text-tick-2", (charDelay - defaultCharDelay) * 18f, true, gameObject);
				lastCharPostedTime -= charDelay;
				// Punctuation costs two extra delays. At 0.0625 a period removes 0.1875 in total,
				// so the next character waits about three steps.
				if (plannedText[activeSymbol] == '.' || plannedText[activeSymbol] == ',' || plannedText[activeSymbol] == '!') lastCharPostedTime -= charDelay * 2;
				activeSymbol++;
				if (activeSymbol >= plannedText.Length) {
					if (disableOnDone || onDone != null) DOTween.Sequence().AppendInterval(0.5f).OnComplete(() => {
						if (disableOnDone) gameObject.SetActive(false);
						if (onDone != null) onDone();
					});
				}
			}
		}
	}
}
