/*
 * Pooled sprite that rises at ySpeed and fades, then returns to the pool after flyUpTime. OnEnable
 * resets its age and colour, so a reused instance starts opaque.
 */
using UnityEngine;

public class FlyUpCoinParticle : MonoBehaviour
{
    private SpriteRenderer sr;
    public float flyUpTime;
    public float ySpeed;
    private float lifeTime;

    private void OnEnable()
    {
        sr = GetComponent<SpriteRenderer>();
        lifeTime = 0;
        sr.color = Color.white;
    }

    void Start()
    {
        
    }

    void Update()
    {
        lifeTime += Time.deltaTime;
        transform.Translate(0, ySpeed * Time.deltaTime, 0);
        if (lifeTime > flyUpTime)
        {
            IxnenexPoolManager.Return(gameObject);
        }
        else
        {
            // With flyUpTime 1 and lifeTime 0.5, alpha is 1 - 0.5*0.5 = 0.75.
            sr.color = new Color(1,1,1,(1 - ((lifeTime / flyUpTime) * (lifeTime * flyUpTime))));
        }
    }
}
