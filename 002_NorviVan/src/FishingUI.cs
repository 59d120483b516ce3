/*
 * Draws the fishing minigame UI from its public values: a progress bar that fills and changes
 * colour, and a fish marker and catch bar placed by normalized height. Update applies these every
 * frame, in the editor too. When the fish is within catch range and not being fished, it shakes
 * the fish and plays a sound. Show slides the panel in from above.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[ExecuteInEditMode]
public class FishingUI : MonoBehaviour
{
	private const float FISHING_BAR_LIMIT = 0.14f;

	public bool shake;

	[Range(FISHING_BAR_LIMIT, 1 - FISHING_BAR_LIMIT)]
	public float barPosition = FISHING_BAR_LIMIT;

	[Range(0, 1)]
	public float progressBar = 1;

	[Range(0, 1)]
	public float durability = 1;

	[Range(0, 1)]
	public float fishPosition;

	[NonSerialized]
	public bool isFishing;
	[NonSerialized]
	public bool withinCatchRange;

	/// <summary>
	/// -100 marks the fish image's x as not yet captured. OnEnable records the real x once.
	/// </summary>
	[HideInInspector]
	public float baseX = -100;

	public Gradient gradient;

	public Image progressBarImage;
	public RectTransform fishImage;
	public GameObject fishBar;
	public RectTransform fishBarImage;

	protected bool haveOffset;
	protected Vector3 offset;
	protected float lastSound;
	protected const float SOUND_INTERVAL = 0.2f;

	private void OnEnable()
	{
		if (baseX < -99)
			baseX = fishImage.anchoredPosition.x;
	}

	public Vector3 PlacementOffset
	{
		get
		{
			// Caches the local position on first read, so later reads return the starting
			// placement even after the object moves.
			if (!haveOffset)
			{
				offset = transform.localPosition;
				haveOffset = true;
			}

			return offset;
		}
	}

	public virtual float BarHeight
	{
		set
		{
			RectTransform parent = fishBarImage.parent as RectTransform;
			// value is a fraction of half the parent height, e.g. 0.1 in a parent 300 high gives
			// 60.
			var height = 2 * value * parent.rect.height;

			//Snaps to maintain pixel perfection
			height = Mathf.Ceil(height);
			
			fishBarImage.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}
	}

	void Update()
	{	
		(progressBarImage.transform as RectTransform).anchorMax = new Vector2(1, progressBar);
		var height = (fishBarImage.parent as RectTransform).rect.height;

		//Distorting bar if is catching fish
		if (isFishing)
			fishImage.anchoredPosition = new Vector2(baseX, fishPosition * height);
		else
		{
			if (withinCatchRange)
			{
				// The sound repeats at most every 0.2 s of real time. The fish x jitters by -3 to
				// 3 pixels each frame, as the int Range excludes its maximum.
				if (Time.realtimeSinceStartup - lastSound > SOUND_INTERVAL)
				{
					MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.fishCatchable, fadeTime: 0.1f);
					lastSound = Time.realtimeSinceStartup;
				}

				fishImage.anchoredPosition = new Vector2(baseX + UnityEngine.Random.Range(-3, 4), fishPosition * height);
			}
			else
				fishImage.anchoredPosition = new Vector2(baseX, fishPosition * height);
		}

		//Setting bar position
		fishBarImage.anchoredPosition = new Vector2(fishBarImage.anchoredPosition.x, barPosition * height);
		
		//Setting progress bar colour
		progressBarImage.color = gradient.Evaluate(progressBar);
	}

	public void Show()
	{
		var startPos = transform.position;
		transform.position += new Vector3(0, 200, 0);
		transform.DOMoveY(startPos.y, 0.5f);
		isFishing = false;
		withinCatchRange = false;
	}
	
	public bool ShowFishingBar
	{
		set
		{
			if (fishBar != null)
			{
				fishBar.SetActive(value);
			}
		}
	}
}
