/*
 * Cycles a sprite array on whichever of SpriteRenderer, Image or RawImage OnEnable finds first,
 * changing frame each time more than animTime seconds pass. After the last frame, Update does one
 * of three things, checked in order: it returns the object to IxnenexPoolManager, loops back to
 * frame 0, or disables the object or component as flagged and raises onAnimationDone.
 */
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.UI;

public class BasicAnimation : MonoBehaviour
{
    private enum Mode
    {
        NONE,
        RENDERER,
        IMAGE,
        RAWIMAGE,
    }

    public float animTime;
    private int index;
    private float time;
    public bool loop = true;
    public bool shuffle;
    public bool disableGameObjectOnFinish;
    public bool disableComponentOnFinish;
    public bool returnOnFinish = true;

    // Components
    private SpriteRenderer spriteRenderer;
    private Image uirenderer;
    private RawImage rawrenderer;
    public Sprite[] animationParts;
    public UnityEvent onAnimationDone;


    private Mode currentMode;
    /// <summary>
    /// The lookup order sets the priority: SpriteRenderer, then Image, then RawImage. If none is
    /// found the mode stays NONE and SetSprite does nothing. animationParts needs at least one
    /// element, because a frame is read here.
    /// </summary>
    void OnEnable()
    {
        
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                currentMode = Mode.RENDERER;
            }
        }
        

        if (spriteRenderer == null)
        {
            uirenderer = GetComponent<Image>();
            if (uirenderer != null)
            {
                currentMode = Mode.IMAGE;
            }
        }

        if (spriteRenderer == null && uirenderer == null)
        {
            rawrenderer = GetComponent<RawImage>();
            if (rawrenderer != null)
            {
                currentMode = Mode.RAWIMAGE;
            }
        }

        // Shuffle starts at a random frame with random elapsed time, which staggers instances
        // enabled on the same frame.
        if (shuffle)
        {
            index = Random.Range(0, animationParts.Length);
            time = Random.Range(0.0f, animTime);
        } else
        {
            index = 0;
            time = 0.0f;
        }

        SetSprite(animationParts[index]);
    }

    public void SetSprite(Sprite currentSprite)
    {
        switch(currentMode)
        {
            case Mode.NONE:
                break;
            case Mode.RAWIMAGE:
                {
                    // A RawImage takes a Texture, so the sprite's whole source texture is
                    // assigned.
                    rawrenderer.texture = currentSprite.texture;
                }
                break;
            case Mode.IMAGE:
                {
                    uirenderer.sprite = currentSprite;
                }
                break;
            case Mode.RENDERER:
                {
                    
                    spriteRenderer.sprite = currentSprite;
                }
                break;
        }
    }

    private void Update()
    {
        time += Time.deltaTime;
        // The comparison is strict and time resets to zero, so any overshoot is dropped. With
        // animTime 0.1, a time of 0.11 resets to 0 and the extra 0.01 is lost.
        if (time > animTime)
        {
            time = 0;
            index++;
            // If neither pooling nor looping ends the animation and no disable flag is set, index
            // keeps growing past the end. This branch then runs again every interval, invoking
            // onAnimationDone each time.
            if (animationParts.Length <= index)
            {

                // returnOnFinish defaults to true and is checked before loop, so a looping
                // animation must clear it.
                if (returnOnFinish)
                {
                    IxnenexPoolManager.Return(this.gameObject);
                }
                else if (loop)
                {
                    index = 0;
                    SetSprite(animationParts[index]);
                } else
                {
                    if (disableGameObjectOnFinish)
                    {
                        gameObject.SetActive(false);
                    }
                    if (disableComponentOnFinish)
                    {
                        enabled = false;
                    }
                    if (onAnimationDone != null)
                    {
                        onAnimationDone.Invoke();
                    }
                }
                
            } else
            {
                SetSprite(animationParts[index]);
            }
        }
    }

    /// <summary>
    /// Only the counter changes. The sprite updates at the next advance, which shows frame idx + 1.
    /// </summary>
    public void SetIndex(int idx)
    {
        index = idx;
    }

    public void Restart()
    {
        // Activating an inactive object runs OnEnable first. The reset that follows then forces
        // frame 0 even when shuffle is set.
        gameObject.SetActive(true);
        index = 0;
        time = 0;
        SetSprite(animationParts[index]);
    }

    public void Stop()
    {
        // Update keeps running. After animTime the index passes the end, so the finish handling
        // runs: pooling, looping from 0, or finishing.
        index = animationParts.Length;
        SetSprite(animationParts[0]);
    }

    public int GetIndex()
    {
        return index;
    }
}
