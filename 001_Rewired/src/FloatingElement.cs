/*
 * Drives one background sprite that drifts at a random velocity and wraps back to an edge when it
 * leaves its movement box. ParallaxBackground calls PreGenerate while tiling, and the returned
 * width advances its spawn cursor. Update then moves the sprite each frame, and on exit it
 * re-rolls the velocity through Init and repositions the sprite.
 */
using UnityEngine;

public class FloatingElement : MonoBehaviour, ParallaxBackground.BGElement
{

    private float dx, dy;
    
    public float emptySpaceRangeMin, emptySpaceRangeMax;

    private Vector2 topLeftMoveBorder, bottomRightMoveBorder;

    public float minDx, maxDx, minDy, maxDy;
    public bool randomSign = true;

    private SpriteRenderer sr;

    //Turns the object to match its x-movement, assuming it looks to the right.
    public bool turnsToMatchMoveDirection;

    /// <summary>
    /// Rolls a new velocity, each axis within its min to max range, with each sign independently
    /// random when randomSign is set.
    /// </summary>
    public void Init()
    {
        sr = GetComponent<SpriteRenderer>();
        if (randomSign)
        {
            dx = Util.RandomSign() * UnityEngine.Random.Range(minDx, maxDx);
            dy = Util.RandomSign() * UnityEngine.Random.Range(minDy, maxDy);
        }
        else
        {
            dx = UnityEngine.Random.Range(minDx, maxDx);
            dy = UnityEngine.Random.Range(minDy, maxDy);
        }

        if(turnsToMatchMoveDirection)
        {
            // Only a clearly leftward speed flips the sprite, so small negative drifts such as
            // -0.3 keep facing right.
            if (dx < -0.5f)
                sr.transform.localScale = new Vector3(-1, 1);
            else
                sr.transform.localScale = new Vector3(1, 1);
        }
    }

    public void GenerateNew(ParallaxBackground parent, Vector2 topLeft, Vector2 bottomRight)
    {
        topLeftMoveBorder = topLeft;
        bottomRightMoveBorder = bottomRight;
        Init();
    }

    public float PreGenerate(ParallaxBackground parent, Vector2 topLeft, Vector2 bottomRight)
    {
        topLeftMoveBorder = topLeft;
        bottomRightMoveBorder = bottomRight;
        Init();
        // The sprite's rect width in pixels plus a random gap is how far the parent moves its next
        // spawn position.
        return sr.sprite.rect.width + UnityEngine.Random.Range(emptySpaceRangeMin, emptySpaceRangeMax);
    }

    void Start () {
    }
	
	// Update is called once per frame
	void Update ()
    {
        transform.Translate(dx * Time.deltaTime, dy * Time.deltaTime, 0f);
        // Wrapping triggers only on the border the sprite is moving toward, so a sprite placed
        // outside the opposite border still drifts inward. Y checks assume topLeft.y is above
        // bottomRight.y.
        if ((dx > 0 && transform.position.x > bottomRightMoveBorder.x) || (dx < 0 && transform.position.x < topLeftMoveBorder.x) || (dy > 0 && transform.position.y > topLeftMoveBorder.y) || (dy < 0 && transform.position.y < bottomRightMoveBorder.y)) {
            // Init runs first, so the edge chosen below depends on the new velocity. For example,
            // an old dx of 2 that is re-rolled to -1.3 puts the sprite at the bottom-right corner.
            Init();
            if(dx > 0.5)
                transform.position = new Vector3(topLeftMoveBorder.x, topLeftMoveBorder.y, transform.position.z);
            else if(dx < -0.5)
                transform.position = new Vector3(bottomRightMoveBorder.x, bottomRightMoveBorder.y, transform.position.z);
            else if(Util.RandomSign() < 0)
                transform.position = new Vector3(bottomRightMoveBorder.x, bottomRightMoveBorder.y, transform.position.z);
            else
                transform.position = new Vector3(topLeftMoveBorder.x, topLeftMoveBorder.y, transform.position.z);

            // Mostly horizontal movers get a random height inside the box instead of sitting
            // exactly on a corner's y.
            if (Mathf.Abs(dy) < 1f)
            {
                transform.position = new Vector3(transform.position.x, UnityEngine.Random.Range(bottomRightMoveBorder.y, topLeftMoveBorder.y), transform.position.z);
            }
        }

    }
}
