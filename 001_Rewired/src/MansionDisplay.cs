using System.Collections.Generic;
using Rewired;
using UnityEngine;

/// <summary>
/// Draws the mansion's tile layers on a grid as wide as its bought parts, and edits a copy of them:
/// a design places one chosen tile or erases one tile per confirm press on the cursor's cell. The
/// cost of every tile that differs from the saved layout is totalled in mansionCosts until the copy
/// is approved or cancelled.
/// </summary>
public class MansionDisplay : MonoBehaviour
{
    public enum CURSOR_MODE
    {
        NONE,
        PLACEMENT,
        REMOVAL
    }

    /// <summary>
    /// Each bought part widens the mansion by this much, as the island's right border grows by the
    /// same amount.
    /// </summary>
    public const float PART_WIDTH = 32f;

    public GameObject tilePrefab;
    public SpriteRenderer cursor;
    public float tileSize = 16f;
    public int rows = 8;

    [HideInInspector]
    public MansionTileStruct mansion;
    public Dictionary<string, ResourceCostHint.ResourceCostRecord> mansionCosts = new Dictionary<string, ResourceCostHint.ResourceCostRecord>();
    [HideInInspector]
    public bool designEnabled;

    private CURSOR_MODE cursorMode;
    private Dictionary<int, int>[] design;
    private bool changed;
    private int tileKey;
    private MansionTileStruct.MansionLayer layer;
    private Util.VoidCallback onDone, onChanged;
    private List<GameObject> drawnTiles = new List<GameObject>();
    private Player inputHandler;
    private int col, row;
    private bool axisHeld;
    private Vector3 lastMouse;

    void Awake()
    {
        inputHandler = ReInput.players.GetPlayer(0);
    }

    /// <summary>
    /// Called by the island renderer when the mansion is placed; the mansion comes from the
    /// building icon, so the icon must be initialised first.
    /// </summary>
    public float GetWidth()
    {
        mansion = GetComponentInChildren<BuildingInteractionIcon>().islandTile as MansionTileStruct;
        Redraw();
        return mansion.partsBought * PART_WIDTH;
    }

    int Columns()
    {
        return Mathf.FloorToInt(mansion.partsBought * PART_WIDTH / tileSize);
    }

    /// <summary>
    /// Cells are numbered column by column, so widening the mansion keeps existing cell numbers.
    /// </summary>
    Vector3 CellPosition(int cell)
    {
        return transform.position + new Vector3((cell / rows + 0.5f) * tileSize, (cell % rows + 0.5f) * tileSize);
    }

    static Dictionary<int, MansionTileImage> TilesOf(int layerIdx)
    {
        MansionTileLoader loader = SingletonTemplate<MansionTileLoader>.instance;
        // Same order as MansionTileStruct.MansionLayer.
        Dictionary<int, MansionTileImage>[] tables = { loader.structTileImages, loader.structureDecorTileImages, loader.facadeTileImages, loader.columnTileImages, loader.groundDecorImages };
        return tables[layerIdx];
    }

    void Update()
    {
        if (!designEnabled)
        {
            return;
        }
        // The cursor goes to the cell under the pointer when the pointer moves, and one cell per
        // push of the stick, which brings it onto the grid from wherever it was.
        if (Input.mousePosition != lastMouse)
        {
            lastMouse = Input.mousePosition;
            Vector3 local = Camera.main.ScreenToWorldPoint(lastMouse) - transform.position;
            col = Mathf.FloorToInt(local.x / tileSize);
            row = Mathf.FloorToInt(local.y / tileSize);
        }
        float h = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
        float v = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
        int dx = h > 0.5f ? 1 : (h < -0.5f ? -1 : 0);
        int dy = v > 0.5f ? 1 : (v < -0.5f ? -1 : 0);
        if ((dx != 0 || dy != 0) && !axisHeld)
        {
            col = Mathf.Clamp(col + dx, 0, Columns() - 1);
            row = Mathf.Clamp(row + dy, 0, rows - 1);
        }
        axisHeld = dx != 0 || dy != 0;
        bool inside = col >= 0 && col < Columns() && row >= 0 && row < rows;
        cursor.gameObject.SetActive(inside);
        if (inside)
        {
            cursor.transform.position = CellPosition(col * rows + row);
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName()))
            {
                Apply(col * rows + row);
                return;
            }
        }
        if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
        {
            EndAction();
        }
    }

    void Begin(CURSOR_MODE mode, MansionTileStruct.MansionLayer _layer, Util.VoidCallback _onDone, Util.VoidCallback _onChanged)
    {
        if (design == null)
        {
            design = new Dictionary<int, int>[mansion.layerTiles.Length];
            for (int i = 0; i < design.Length; i++)
            {
                design[i] = new Dictionary<int, int>(mansion.layerTiles[i]);
            }
        }
        cursorMode = mode;
        layer = _layer;
        onDone = _onDone;
        onChanged = _onChanged;
        designEnabled = true;
    }

    public void StartDesign(int _tileKey, Sprite sprite, MansionTileStruct.MansionLayer _layer, Util.VoidCallback onPlaced, Util.VoidCallback _onChanged)
    {
        Begin(CURSOR_MODE.PLACEMENT, _layer, onPlaced, _onChanged);
        tileKey = _tileKey;
        cursor.sprite = sprite;
    }

    public void StartRemoval(MansionTileStruct.MansionLayer _layer, Util.VoidCallback onRemoved, Util.VoidCallback _onChanged)
    {
        Begin(CURSOR_MODE.REMOVAL, _layer, onRemoved, _onChanged);
        cursor.sprite = null;
    }

    public CURSOR_MODE getCurrentCursorMode()
    {
        return cursorMode;
    }

    void Apply(int cell)
    {
        if (cursorMode == CURSOR_MODE.PLACEMENT)
        {
            design[(int)layer][cell] = tileKey;
        }
        else
        {
            design[(int)layer].Remove(cell);
        }
        changed = true;
        RecalculateCosts();
        Redraw();
        if (onChanged != null)
        {
            onChanged();
        }
        EndAction();
    }

    // The eraser is let go with the action, so a later tab switch does not start erasing again.
    void EndAction()
    {
        designEnabled = false;
        cursorMode = CURSOR_MODE.NONE;
        cursor.gameObject.SetActive(false);
        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Only placed tiles cost something; erasing is free.
    /// </summary>
    void RecalculateCosts()
    {
        mansionCosts.Clear();
        for (int l = 0; l < design.Length; l++)
        {
            foreach (KeyValuePair<int, int> placed in design[l])
            {
                int saved;
                if (mansion.layerTiles[l].TryGetValue(placed.Key, out saved) && saved == placed.Value)
                {
                    continue;
                }
                foreach (ResourceCostHint.ResourceCostRecord cost in TilesOf(l)[placed.Value].costs)
                {
                    ResourceCostHint.ResourceCostRecord total;
                    int before = mansionCosts.TryGetValue(cost.id, out total) ? total.amount : 0;
                    mansionCosts[cost.id] = new ResourceCostHint.ResourceCostRecord(before + cost.amount, cost.rType, cost.id);
                }
            }
        }
    }

    void Redraw()
    {
        for (int i = 0; i < drawnTiles.Count; i++)
        {
            IxnenexPoolManager.Return(drawnTiles[i]);
        }
        drawnTiles.Clear();
        Dictionary<int, int>[] shown = design != null ? design : mansion.layerTiles;
        for (int l = 0; l < shown.Length; l++)
        {
            foreach (KeyValuePair<int, int> placed in shown[l])
            {
                MansionTileImage image;
                if (!TilesOf(l).TryGetValue(placed.Value, out image))
                {
                    continue;
                }
                GameObject tileObject = IxnenexPoolManager.Create(tilePrefab, CellPosition(placed.Key), Quaternion.identity);
                tileObject.transform.SetParent(transform);
                SpriteRenderer sr = tileObject.GetComponent<SpriteRenderer>();
                sr.sprite = image.tileSprite;
                // Later layers draw over earlier ones.
                sr.sortingOrder = l + 1;
                drawnTiles.Add(tileObject);
            }
        }
    }

    public bool HasMadeChanges()
    {
        return changed;
    }

    /// <summary>
    /// Items count from the ship and the mansion storage together.
    /// </summary>
    public bool CanAfford(ResourceHolder res, ResourceContainer ship, ResourceContainer mansionStorage)
    {
        foreach (ResourceCostHint.ResourceCostRecord cost in mansionCosts.Values)
        {
            int owned = ResourceCostHint.Owned(cost, res, ship);
            if (cost.rType == ResourceCostHint.ResourceCostRecord.resType.item)
            {
                owned += mansionStorage.CountAmount(cost.id);
            }
            if (owned < cost.amount)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Items are taken from the ship first and the rest from the mansion storage.
    /// </summary>
    public void Purchase(ResourceHolder res, ResourceContainer ship, ResourceContainer mansionStorage)
    {
        foreach (ResourceCostHint.ResourceCostRecord cost in mansionCosts.Values)
        {
            if (cost.rType == ResourceCostHint.ResourceCostRecord.resType.item)
            {
                int taken = ship.RemoveItem(cost.id, cost.amount, false);
                mansionStorage.RemoveItem(cost.id, cost.amount - taken, false);
            }
            else
            {
                res.ChangeResourceBy(ResourceCostHint.ResourceTypeOf(cost), -cost.amount);
            }
        }
    }

    public void ApproveRedesign()
    {
        if (design != null)
        {
            mansion.layerTiles = design;
        }
        CancelRedesign();
    }

    public void CancelRedesign()
    {
        design = null;
        changed = false;
        mansionCosts.Clear();
        Redraw();
    }

    public void FinalizeDesign()
    {
        designEnabled = false;
        cursorMode = CURSOR_MODE.NONE;
        cursor.gameObject.SetActive(false);
        design = null;
        changed = false;
        mansionCosts.Clear();
        Redraw();
    }
}
