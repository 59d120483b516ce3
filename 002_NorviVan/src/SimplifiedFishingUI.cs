/*
 * Renders the fishing minigame state inherited from FishingUI in a vertical layout each frame.
 * Normalized fish and bar positions are scaled by the height of the bar's parent rect. The fish
 * jitters and plays throttled sounds while shaking or within catch range, and the bar follows the
 * fish while fishing. Both fill colors follow durability, the pull and release animations swap as
 * the fish moves, and the fishing line stretches from the bar to the top of the group.
 */
using System;
using NorviVan.UI;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SimplifiedFishingUI : FishingUI
{
    public BasicAnimation pullAnimation;
    public BasicAnimation releaseAnimation;

    public RectTransform fishingLine;

    public Image hookFill;

    private float lastPos;

    /// <summary>
    /// Assigned values are ignored; height is read from the parent rect in Update instead.
    /// </summary>
    public override float BarHeight
    {
        set
        {

        }
    }


    private void OnEnable()
    {
        lastPos = fishPosition;
        isFishing = false;
        pullAnimation.enabled = false;
        releaseAnimation.enabled = false;
    }

    private void Update()
    {
        float groupHeight = 0.0f;
        // The pattern always matches a Rect; it only names the rect.
        if (((RectTransform)fishBarImage.parent).rect is var r1)
        {
            groupHeight = r1.height;
        }

        if (isFishing)
        {
            // Integer Random.Range excludes its maximum, so the jitter is -3 to 3 pixels.
            fishImage.anchoredPosition = new Vector2(shake ? baseX + UnityEngine.Random.Range(-3, 4) : baseX, fishPosition * groupHeight);

            // Sounds are limited to one per SOUND_INTERVAL of real time.
            if (shake && Time.realtimeSinceStartup - lastSound > SOUND_INTERVAL)
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.fishStruggling);
                lastSound = Time.realtimeSinceStartup;
            }
        }
        else if (withinCatchRange)
        {
            if (Time.realtimeSinceStartup - lastSound > SOUND_INTERVAL)
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.fishCatchable);
                lastSound = Time.realtimeSinceStartup;
            }

            fishImage.anchoredPosition = new Vector2(baseX + UnityEngine.Random.Range(-3, 4), fishPosition * groupHeight);
        }
        else
        {
            fishImage.anchoredPosition = new Vector2(baseX, fishPosition * groupHeight);
        }

        if (isFishing)
        {
            // While fishing, the bar sits 12 pixels above the fish.
            fishBarImage.anchoredPosition = new Vector2(fishBarImage.anchoredPosition.x, fishImage.anchoredPosition.y + 12.0f);
            hookFill.color = progressBarImage.color = gradient.Evaluate(durability);
        }
        else
        {
            fishBarImage.anchoredPosition = new Vector2(fishBarImage.anchoredPosition.x, barPosition * groupHeight);

            hookFill.color = progressBarImage.color = gradient.Evaluate(durability);
        }

        if (isFishing)
        {
            // A falling fish position switches to the release animation, which starts at the
            // mirrored frame so the motion continues; e.g. 8 parts with pull at index 2 starts
            // release at 5.
            if (lastPos > fishPosition)
            {
                if (!releaseAnimation.isActiveAndEnabled)
                {
                    pullAnimation.enabled = false;
                    releaseAnimation.enabled = true;
                    releaseAnimation.SetIndex(pullAnimation.animationParts.Length - 1 - pullAnimation.GetIndex());
                }
            }
            else if (lastPos < fishPosition)
            {
                if (!pullAnimation.isActiveAndEnabled)
                {
                    releaseAnimation.enabled = false;
                    pullAnimation.enabled = true;
                    pullAnimation.SetIndex(releaseAnimation.animationParts.Length - 1 - releaseAnimation.GetIndex());
                }
            }

            lastPos = fishPosition;
        }

        // Line height spans from the bar up to the group top; e.g. group height 300 with the bar
        // at 120 gives 180.
        fishingLine.sizeDelta = new Vector2(fishingLine.sizeDelta.x, groupHeight - fishBarImage.anchoredPosition.y);
    }
}
