/*
 * Cycles a sprite array on a SpriteRenderer or, when there is none, on a UI Image, moving one
 * frame each time animTime seconds pass. OnEnable picks the renderer and resets or randomizes the
 * position. Update steps frames and, after the last one, returns the object to the pool, loops, or
 * finalizes. Stop and Restart set the stopped flag, and Synchronize copies another instance's
 * frame and timer so pieces animate in step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
public class BasicAnimation : MonoBehaviour
{    
    public bool loop = true;
    public bool returnOnFinish = true;
    public float animTime;
    int index;
    float time;
    bool stopped;
    public bool scaledTime = false;
    public bool shuffle = false;
    public bool disableGameObjectOnFinish;
    public bool disableComponentOnFinish;
    SpriteRenderer spriteRenderer;
    Image uirenderer;
    public Sprite[] animationParts;

    public UnityEvent onAnimationDone;

    void OnEnable() {
        if(spriteRenderer == null) {
            this.spriteRenderer = GetComponent<SpriteRenderer>();
        }
        // The Image is only looked up when no SpriteRenderer exists, so SetSprite writes to at
        // most one of the two.
        if(spriteRenderer == null) {
            this.uirenderer = GetComponent<Image>();
        }
        if(shuffle) {
            // Shuffle starts at a random frame, partway through that frame's interval.
            index = UnityEngine.Random.Range(0, animationParts.Length);
            time = UnityEngine.Random.Range(0, animTime);
        }else{
            this.index = 0;
            this.time = 0;
        }
        this.stopped = false;

        SetSprite(animationParts[this.index]);
    }

    public void Synchronize(BasicAnimation other) {
        // The bounds check keeps a reference with more frames from pushing index past this array.
        // The shown sprite only changes at the next frame step.
        if(other != null && other.index < animationParts.Length) {
            this.index = other.index;
            this.time = other.time;
        }
    }
    
    public void SetIndex(int _index) {
        this.index = _index;
        SetSprite(animationParts[this.index]);
    }

    public int GetIndex() {
        return this.index;
    }

    public void SetSprite(Sprite currentSprite) {
        if(spriteRenderer != null) {
            spriteRenderer.sprite = currentSprite;
        }else if(uirenderer != null) {
            uirenderer.sprite = currentSprite;
        }
    }
    
    void Update()
    {
        if(stopped) {
            return;
        }
        // scaledTime defaults to false, so by default frames advance on unscaled time and ignore
        // Time.timeScale.
        this.time += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
        if(this.time > animTime) {
            this.time = 0;
            this.index += 1;
            if(index >= animationParts.Length) {
                // returnOnFinish wins over loop, so a looping animation with returnOnFinish set
                // goes back to the pool after one pass. FinalizeAnimation runs here only when both
                // flags are false.
                if(returnOnFinish) {
                    IxnenexPoolManager.Return(this.gameObject);
                }else if(loop) {
                    index = 0;
                    SetSprite(animationParts[this.index]);
                }else{
                    FinalizeAnimation();
                }
            } else {
                SetSprite(animationParts[this.index]);
            }
        }
    }

    public void FinalizeAnimation() {
        if(disableGameObjectOnFinish) {
            this.gameObject.SetActive(false);
        }
        if(disableComponentOnFinish) {
            this.enabled = false;
        }
        if(onAnimationDone != null) {
            onAnimationDone.Invoke();
        }

    }
    public void Restart() {
        this.gameObject.SetActive(true);
        this.stopped = false;
        this.index = 0;
        this.time = 0;
        SetSprite(animationParts[this.index]);
    }

    /// <summary>
    /// With finalize true, the disable options and onAnimationDone also run.
    /// </summary>
    public void Stop(bool finalize) {
        // Marking the animation as stopped means Update never moves to the next frame again.
        // Frame 0 is shown as the rest pose.
        index = animationParts.Length;
        stopped = true;
        SetSprite(animationParts[0]);
        if(finalize) {
            FinalizeAnimation();
        }
    }

    /// <summary>
    /// Gives roughly the length of one pass: 0.1 s per frame over 8 frames gives 0.8 s. A frame
    /// advances only once time exceeds animTime.
    /// </summary>
    public float GetLength() {
        return animTime * animationParts.Length;
    }
}
