/*
 * Flies a pooled object in an arc to a target, then returns it to the pool and plays a sound. Init
 * starts a DOTween move on x and sets a vertical speed that Update integrates each frame.
 */
using UnityEngine;
using UnityEngine.Assertions;
using DG.Tweening;

public class FeedingApple : MonoBehaviour
{
    private const float EXTRA_HEIGHT = 160;

    private float lifeTime;
    private float flyTime;
    private float acceleration;
    private float dy;

    public AudioClip rewardClip;


    public void Init(Vector3 targetPos, float _flyTime)
    {
        lifeTime = 0;
        flyTime = _flyTime;
        transform.DOMoveX(targetPos.x, flyTime).SetEase(Ease.InOutSine);
        float t = flyTime / 2;
        // The object rises for half the flight. With flyTime 1, t is 0.5, so acceleration is
        // 2*160/0.25 = 1280 and dy is 640. It climbs 160 units, then falls back.
        acceleration = 2 * EXTRA_HEIGHT / (t * t);
        dy = acceleration * t;
    }

    public void Update()
    {
        lifeTime += Time.deltaTime;

        transform.Translate(0, dy * Time.deltaTime, 0);
        dy -= acceleration * Time.deltaTime;

        // If Init was never called, flyTime is 0 and the first frame returns the object.
        if (lifeTime >= flyTime)
        {            
            IxnenexPoolManager.Return(gameObject);
            // A rewardClip set on the object replaces the default eat sound.
            if (rewardClip == null) 
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.eatSound);
            } 
            else 
            {
                MusicHandler.currentHandler.PlayAudio(rewardClip);
            }
        }
    }
}
