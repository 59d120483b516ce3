/*
 * Picks a tile sprite by coordinates, wrapping both axes. With 3 rows and 4 sprites in row 1, tile
 * (5, 7) gets row 1, sprite 1.
 */
using UnityEngine;

using UnityEngine.UI;

public class UIMapTile : MonoBehaviour {

    public TileSpriteRow[] possibleSprites;
    private int tx;
    private int ty;
    public UnityEngine.UI.Image target;
    public void Init(int _tx, int _ty) {
        tx = _tx;
        ty = _ty;
        target.sprite = possibleSprites[ty % possibleSprites.Length].sprites[tx % possibleSprites[ty % possibleSprites.Length].sprites.Length];
    }

    [System.Serializable]
    public class TileSpriteRow {
        public Sprite[] sprites;

    }
}
