/*
 * Builds and scrolls one parallax layer. Expand fills the x span between bottomLeft and topRight
 * with random pooled prefabs laid edge to edge. Each piece reports its width through
 * FloatingElement.PreGenerate, which also syncs its animation with the previous piece. Update
 * places the layer at its starting offset plus the camera position scaled by relativeToCamera,
 * with optional pixel snapping. With autoExpand on, the span grows to keep half a screen of
 * coverage past each viewport edge.
 */
using UnityEngine;
using UnityEngine.U2D;
using NorviVan;

public class ParallaxBackground : MonoBehaviour
{


    /// <summary>
    /// Contract for layer pieces. Expand calls FloatingElement directly, so prefabs need that
    /// component.
    /// </summary>
    public interface BGElement
    {
        float PreGenerate(ParallaxBackground parent, GameObject reference);
    }

    public Camera targetCamera;

    public GameObject[] backgroundPrefabs;

    public Vector3 relativeToCamera = new Vector3(0, 0, 0);
    public bool moving = true;
    [Tooltip("Takeinto account camera pixel snaping, no effect if camera isn't using pixel snapping")]
    public bool pixelPerfect = true;
    [HideInInspector]
    public Vector3 offset = new Vector3(0, 0, 0);

    public Vector2 bottomLeft, topRight;
    public bool autoExpand = false;

    /// <summary>
    /// Covered span in layer-local x, starting empty at 0 and only ever growing outward.
    /// </summary>
    RangeFloat range = new RangeFloat(0, 0);

    [HideInInspector]
    public float currentX;

    void Awake() {
        // The local position at Awake is the resting offset to which Update adds the camera-driven
        // shift.
        offset = this.transform.localPosition;
    }

    public void Expand(Vector2 bottomLeft, Vector2 topRight)
    {
        // World x of the layer origin, used to turn local range edges into world spawn positions.
        var localX = this.transform.TransformPoint(new Vector3(0, 0, 0)).x;
        
        GameObject lastBackground = null;
        if(transform.childCount > 0) {
            // The first existing child serves as the sync reference for the first new piece.
            lastBackground = transform.GetChild(0).gameObject;
        }
        // Each piece spawns at the left edge and is then shifted left by its own width. With left
        // at 0 and width 70, it moves to -70 and range.left becomes -70. PreGenerate must return a
        // positive width or the loop never ends.
        while(range.left > bottomLeft.x) {
            var prefabToCreate = backgroundPrefabs[UnityEngine.Random.Range(0, backgroundPrefabs.Length)];
            var background = IxnenexPoolManager.Create(prefabToCreate, new Vector3(range.left + localX, UnityEngine.Random.Range(bottomLeft.y, topRight.y), this.transform.position.z), Quaternion.identity);
            background.transform.SetParent(this.transform);
            float width = background.GetComponent<FloatingElement>().PreGenerate(this, lastBackground);
            lastBackground = background;
            Vector3 vectMove = background.transform.localPosition;
            vectMove.x -= width;
            background.transform.localPosition = vectMove;
            range.left -= width;
        }
        // On the right, a piece is placed at the current edge and the edge then advances by its
        // width. Each piece gets a random y between the two bounds.
        while(range.right < topRight.x) {
            var prefabToCreate = backgroundPrefabs[UnityEngine.Random.Range(0, backgroundPrefabs.Length)];
            var pos = new Vector3(range.right + localX, UnityEngine.Random.Range(bottomLeft.y, topRight.y), this.transform.position.z);
            var background = IxnenexPoolManager.Create(prefabToCreate, new Vector3(range.right + localX, UnityEngine.Random.Range(bottomLeft.y, topRight.y), this.transform.position.z), Quaternion.identity);
            background.transform.SetParent(this.transform);
            float width = background.GetComponent<FloatingElement>().PreGenerate(this, lastBackground);
            lastBackground = background;
            range.right += width;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        Expand(bottomLeft, topRight);
    }

    void DoAutoExpand() {
        var cam = Camera.main;
        // Viewport x of -0.5 and 1.5 lie half a screen beyond each edge; subtracting the layer x
        // makes them layer-relative.
        var left = cam.ViewportToWorldPoint(new Vector3(-0.5f, 0, 0)).x;
        var right = cam.ViewportToWorldPoint(new Vector3(1.5f, 0, 0)).x;
        var mine = this.transform.position.x;
        left -= mine;
        right -= mine;
        if(left < range.left || right > range.right) {
            bottomLeft.x = left;
            topRight.x = right;
            Expand(bottomLeft, topRight);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(moving) {
            
            var camPosition = targetCamera.transform.position;
            var pixelCamera = targetCamera.GetComponent<PixelPerfectCamera>();
            // When snapping, newPos is floored for a positive camera axis and ceiled for a
            // negative one. For example, 12.7 becomes 12 and -12.7 becomes -12.
            if(pixelPerfect && pixelCamera && pixelCamera.pixelSnapping) {
                camPosition = pixelCamera.RoundToPixel(camPosition);
                var newPos = offset;
                newPos += Vector3.Scale(camPosition, relativeToCamera);
                if(camPosition.x > 0) {
                    newPos.x = Mathf.Floor(newPos.x);
                }else{
                    newPos.x = Mathf.Ceil(newPos.x);
                }
                
                if(camPosition.y > 0) {
                    newPos.y = Mathf.Floor(newPos.y);
                }else{
                    newPos.y = Mathf.Ceil(newPos.y);
                }
                transform.localPosition = newPos;
            }else{
                transform.localPosition = offset + Vector3.Scale(camPosition, relativeToCamera);
            }
        }

        // Auto-expansion runs after the layer has moved, so coverage is measured against this
        // frame's position.
        if(autoExpand) {
            DoAutoExpand();
        }
    }
}
