/*
 * Builds one parallax layer by tiling random FloatingElement prefabs across a horizontal span,
 * then makes the layer follow the camera by scaled factors each frame. Init must run with the box
 * corners before the layer is used. Optional top and bottom overrides replace only the y bounds
 * that are handed to spawning and to the elements' wrap box.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour
{
    public GameObject[] backgroundPrefabs;
    public float relativeToCameraMovementX = 1f;
    public float relativeToCameraMovementY = 1f;
    /// <summary>
    /// Awake falls back to Camera.main when no camera is assigned.
    /// </summary>
    public Camera targetCamera; //leave blank for main.
    private float fromX, toX;
    public bool overrideTopY;
    public float overrideTopYValue;
    public bool overrideBottomY;
    public float overrideBottomYValue;

    [HideInInspector]
    public float currentX;

    private Vector2 topLeft, bottomRight;


    private void Awake()
    {
        if (targetCamera == null)
            targetCamera = Camera.main;
    }

    public float getTopY()
    {
        if (overrideTopY)
            return overrideTopYValue;
        return topLeft.y;
    }


    public float getBottomY()
    {
        if (overrideBottomY)
            return overrideBottomYValue;
        return bottomRight.y;
    }

    public Vector2 getTopLeftVector()
    {
        if (overrideTopY)
            return new Vector2(topLeft.x, overrideTopYValue);
        return topLeft;
    }

    public Vector2 getBottomRightVector()
    {
        if (overrideBottomY)
            return new Vector2(bottomRight.x, overrideBottomYValue);
        return bottomRight;
    }

    public void Init(Vector2 _topLeft, Vector2 _bottomRight, bool assignColorFilter, Color colorFilter, float gap = 0f)
    {
        topLeft = _topLeft;
        bottomRight = _bottomRight;

        // The spawn span is widened by max(1, |2·factor|). For example, a factor of 2 turns a left
        // edge of -10 into -40, while a factor of 0.5 leaves it unchanged.
        fromX = topLeft.x * Mathf.Max(1f, Mathf.Abs(relativeToCameraMovementX * 2));
        toX = bottomRight.x * Mathf.Max(1f, Mathf.Abs(relativeToCameraMovementX * 2));
        currentX = fromX;

        // Termination relies on each step, element width plus empty space plus gap, being
        // positive.
        while (currentX < toX)
        {
            // Each element spawns at a random height between the effective bottom and top y.
            GameObject temp = IxnenexPoolManager.Create(backgroundPrefabs[UnityEngine.Random.Range(0, backgroundPrefabs.Length)], new Vector3(currentX, UnityEngine.Random.Range(getBottomY(), getTopY()), transform.position.z), Quaternion.identity);
            if(assignColorFilter)
                temp.GetComponent<SpriteRenderer>().color = colorFilter;
            temp.transform.SetParent(transform);
            currentX += temp.GetComponent<FloatingElement>().PreGenerate(this, getTopLeftVector(), getBottomRightVector()) + gap;
        }
    }

    private void Update()
    {
        // A factor of 1 moves the layer with the camera so it seems still, while 0 leaves it fixed
        // in the world.
        transform.position = new Vector3(targetCamera.transform.position.x * relativeToCameraMovementX, targetCamera.transform.position.y * relativeToCameraMovementY, transform.position.z);
    }

    /// <summary>
    /// Contract for background elements: PreGenerate returns the horizontal advance used while
    /// tiling.
    /// </summary>
    public interface BGElement
    {
        float PreGenerate(ParallaxBackground parent, Vector2 topLeft, Vector2 bottomRight);
        void GenerateNew(ParallaxBackground parent, Vector2 topLeft, Vector2 bottomRight);
    }

}
