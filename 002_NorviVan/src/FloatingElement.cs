/*
 * Background piece for ParallaxBackground. PreGenerate caches its SpriteRenderer and, when both
 * pieces have a BasicAnimation, syncs it with the previously placed piece. It then returns the
 * horizontal space the piece takes up.
 */
using System;
using UnityEngine;

public class FloatingElement : MonoBehaviour, ParallaxBackground.BGElement
{
    public float emptySpaceRangeMin = 0;
    public float emptySpaceRangeMax = 0;

    SpriteRenderer sr;

    public void Init() {
        this.sr = GetComponent<SpriteRenderer>();
    }

    public float PreGenerate(ParallaxBackground parent, GameObject reference)
    {
        Init();
        if(reference != null) {
            var anim = GetComponent<BasicAnimation>();
            if(anim != null) {
                anim.Synchronize(reference.GetComponent<BasicAnimation>());
            }
        }

        // Sprite rect width plus a random gap: a 64-wide sprite with a gap range of 4 to 10
        // returns 68 to 74.
        return sr.sprite.rect.width + UnityEngine.Random.Range(emptySpaceRangeMin, emptySpaceRangeMax);
    }
}
