using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws the fog over the world map: one fog image per unrevealed map tile. Every Revealer in the
/// scene (the ship image carries one) uncovers the tiles within its sight.
/// </summary>
public class FogOfWar : MonoBehaviour
{
    /// <summary>
    /// World units per map tile, as in GameMap.GetMapW.
    /// </summary>
    private const float TILE_SIZE = 198f;

    public Sprite fogSprite;
    public Color fogColor = Color.black;

    private RevealMap revealMap;
    private Revealer[] revealers;
    private readonly List<Image> fogTiles = new List<Image>();

    /// <summary>
    /// Creates the reveal grid of the current map when the session has none yet, then rebuilds the
    /// fog images from it.
    /// </summary>
    public void LoadRevealMap(ref RevealMap map)
    {
        if (map == null)
        {
            GameMap gameMap = Profile.getInstance().activeSession.currentMap;
            map = new RevealMap(gameMap.mapTileWidth, gameMap.mapTileHeight);
        }
        revealMap = map;
        revealers = FindObjectsOfType<Revealer>();

        foreach (Image fogTile in fogTiles)
        {
            Destroy(fogTile.gameObject);
        }
        fogTiles.Clear();
        for (int x = 0; x < map.width; x++)
        {
            for (int y = 0; y < map.height; y++)
            {
                Image fogTile = new GameObject("fog").AddComponent<Image>();
                fogTile.transform.SetParent(transform, false);
                fogTile.sprite = fogSprite;
                fogTile.color = fogColor;
                fogTile.raycastTarget = false;
                fogTile.rectTransform.sizeDelta = new Vector2(TILE_SIZE, TILE_SIZE);
                fogTile.rectTransform.anchoredPosition = new Vector2((x + 0.5f) * TILE_SIZE, (y + 0.5f) * TILE_SIZE);
                fogTile.gameObject.SetActive(!map.IsRevealed(x, y));
                fogTiles.Add(fogTile);
            }
        }
    }

    void Update()
    {
        if (revealMap == null)
        {
            return;
        }
        bool changed = false;
        foreach (Revealer revealer in revealers)
        {
            Vector2 pos = (revealer.transform as RectTransform).anchoredPosition;
            changed |= revealMap.Reveal(Mathf.FloorToInt(pos.x / TILE_SIZE), Mathf.FloorToInt(pos.y / TILE_SIZE), revealer.sight);
        }
        if (changed)
        {
            for (int i = 0; i < fogTiles.Count; i++)
            {
                fogTiles[i].gameObject.SetActive(!revealMap.IsRevealed(i / revealMap.height, i % revealMap.height));
            }
        }
    }
}
