/*
 * Drifts a sprite left at a set speed, with a vertical sway driven by the sine of the time since
 * the level loaded. Once it is past -Screen.width/2 and no camera renders it, it jumps to
 * Screen.width*2/3 at a random height within the main camera's orthographic extent.
 */
using UnityEngine;

public class SlowMovingCloud : MonoBehaviour
{
    public float speed;
    public float dy;
    SpriteRenderer sr;
    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(-speed * Time.deltaTime, dy * Mathf.Sin(Time.timeSinceLevelLoad) * Time.deltaTime, 0); 
        // The isVisible check keeps a cloud from jumping while any part of it is still being
        // rendered.
        if (transform.position.x < -Screen.width / 2 && !sr.isVisible)
        {
            transform.position = new Vector2(Screen.width*2/3, Random.Range(-Camera.main.orthographicSize, Camera.main.orthographicSize));
        }
    }
}
