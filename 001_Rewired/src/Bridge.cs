/*
 * Clears the bridge sprite, then enables its build animation after the given delay in seconds.
 */
using DG.Tweening;
using UnityEngine;

public class Bridge : MonoBehaviour
{
    public BasicAnimation buildAnimation;
    public SpriteRenderer sr;
    public void GradualAppear(float delay) {
        sr.sprite = null;
        DOTween.Sequence().AppendInterval(delay).OnComplete(() => {
            buildAnimation.enabled = true;
        });
    }
}
