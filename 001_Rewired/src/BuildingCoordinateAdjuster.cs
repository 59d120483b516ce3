using UnityEngine;

/// <summary>
/// Per-building drawing offsets relative to the tile's 0,0 position, plus the docking height
/// adjustment.
/// </summary>
public class BuildingCoordinateAdjuster : MonoBehaviour {
	/// <summary>
	/// the offset to add to the tile's 0,0 draw position to produce a correct top left positioning for the building
	/// </summary>
	public Vector2 adjustedDrawCoordinates;
	/// <summary>
	/// the offset to add to the tile's 0,0 draw position to produce a correct top left positioning for the bulding's AFTER/above part
	/// </summary>
	public Vector2 adjustedDrawCoordinatesAfter;
    public float dockingYAdjuster;
    /// <summary>
    /// eg if it's the x building of the tile.
    /// </summary>
    [HideInInspector]
    public int tileId;
}
