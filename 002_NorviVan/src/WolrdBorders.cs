/*
 * Each frame, places the two bottom fog sprites at the left and right world bounds and stretches
 * the border rectangles and fog to twice the screen height. It also keeps the current character
 * inside the bounds minus thickness, cancelling any velocity toward the wall. The rectangles,
 * fogTop and fogBottom arrays each need at least two entries.
 */
using UnityEngine;

public class WolrdBorders : MonoBehaviour
{
    public SpriteRenderer[] rectangles;
    public SpriteRenderer[] fogBottom;
    public SpriteRenderer[] fogTop;

    // Start is called before the first frame update
    void Start() {
    }
    private void UpdateSize(int i) {
    }

    /// <summary>
    /// With the defaults, the playable range is -50 to 50: -100 + 50 and 100 - 50.
    /// </summary>
    public float ColideLeft => left + thickness;
    public float ColideRight => right - thickness;
    public float left = -100;
    public float right = 100;
    public float thickness = 50;

    // Update is called once per frame
    void Update() {
        //tile to the left and right
        var pos = fogBottom[0].transform.position;
        pos.x = left;
        fogBottom[0].transform.position = pos;
        pos = fogBottom[1].transform.position;
        pos.x = right;
        fogBottom[1].transform.position = pos;

        float w = Screen.width, h = Screen.height;
        for (int _ = 0; _ < 2; _++) {
            rectangles[_].transform.localScale = new Vector3(w, h + h, 1);
            var bgSize = fogTop[_].size;
            bgSize.y = h + h;
            fogTop[_].size = bgSize;

            bgSize = fogBottom[_].size;
            bgSize.y = h + h;
            fogBottom[_].size = bgSize;
        }
        var player = SceneControls.current?.CurrentCharacter;
        if (player != null) {
            var pos2 = player.transform.position;
            if (pos2.x < ColideLeft || pos2.x > ColideRight) {
                bool isLeft = pos2.x < ColideLeft;
                // Example: a character at x = -60 is moved to -50, and a negative x velocity is
                // set to 0 while a positive one is kept.
                pos2.x = Mathf.Clamp(pos2.x, ColideLeft, ColideRight);
                player.transform.position = pos2;
                var p = player.GetComponent<Rigidbody2D>();

                if (p) {
                    var v = p.velocity;
                    if (isLeft) {
                        v.x = Mathf.Max(v.x, 0);
                    } else {
                        v.x = Mathf.Min(v.x, 0);
                    }
                    p.velocity = v;

                }
            }

        }

    }
}
