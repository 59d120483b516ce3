// Builds the world map's price table, opened by the bottom bar's price button.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Program;

/// <summary>
/// Node, Rows, Closer and Sprite come from Program through the static using; Prefab and Art below
/// are this class's own helpers.
/// </summary>
public static class PriceTable
{
    /// <summary>
    /// The hidden table: its row parts (town name, distance, market day, price cells, goods'
    /// column heads) are prefabs, its sprites blank art named by what they show.
    /// </summary>
    public static PriceComparer Build(Transform ui)
    {
        // The table is created inactive, so the PriceComparer added next does not run Awake or
        // OnEnable until the table is activated, after every field below has been assigned.
        var table = Node("PriceComparer", ui, typeof(Image));
        table.SetActive(false);
        var comparer = table.AddComponent<PriceComparer>();
        // A click on the table's own backdrop calls CloseNoCb, the same call as the Close button
        // at the end.
        Closer(comparer, comparer.CloseNoCb);
        // With no clicks passed, the Table child gets a GamepadMultiRowMenu and its selection
        // indicator but no buttons.
        comparer.menu = Rows(Node("Table", table.transform), null);
        // The town name cell is clickable and carries an EventTrigger, and its label goes on a
        // Name child.
        comparer.cityNamePrefab = Prefab("CityName", typeof(Image), typeof(Button), typeof(EventTrigger));
        Text("Name", comparer.cityNamePrefab.transform);
        comparer.cityDistancePrefab = Prefab("Distance", typeof(TextMeshProUGUI));
        comparer.resourceIconPrefab = Prefab("ResourceIcon", typeof(Image), typeof(Button));
        // The good's picture sits on an Icon child, apart from the Image the button itself draws.
        Node("Icon", comparer.resourceIconPrefab.transform, typeof(Image));
        comparer.priceInfoPrefab = Prefab("Price", typeof(Image));
        comparer.dayInfoPrefab = Prefab("Day", typeof(Image));
        comparer.missingResourceIconPrefab = Prefab("MissingResource", typeof(Image));
        comparer.activeCityMarkerPrefab = Prefab("HereMarker", typeof(Image));
        comparer.darkBackgroundPrefab = Prefab("DarkStripe", typeof(Image));
        comparer.overlayRowPrefab = Prefab("RowOverlay", typeof(Image));
        comparer.lineBackgroundPrefab = Prefab("Row");
        comparer.rightPanel = (RectTransform)Node("RightPanel", table.transform).transform;
        comparer.bottomPanel = (RectTransform)Node("BottomPanel", table.transform).transform;
        comparer.iconRow = (RectTransform)Node("Goods", table.transform).transform;
        comparer.scrollableRect = Node("Scroll", table.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
        // The Towns overlay is a child of the scroll view, so it sits inside the scrolled area,
        // unlike the panels above.
        comparer.overlay = (RectTransform)Node("Towns", comparer.scrollableRect.transform).transform;
        // There is one blank sprite per day of the week, named by index; if DAYS_IN_A_WEEK is 7,
        // the names run from day0 to day6.
        comparer.daySprites = new Sprite[InGameTimer.DAYS_IN_A_WEEK];
        for (int i = 0; i < comparer.daySprites.Length; i++)
            comparer.daySprites[i] = Art("day" + i);
        // The array is sized to POSSIBLE_PRICE_RATIOS, so there are as many price sprites as price
        // ratios, named price0 upward.
        comparer.priceSprites = new Sprite[TradePostTileStruct.POSSIBLE_PRICE_RATIOS.Length];
        for (int i = 0; i < comparer.priceSprites.Length; i++)
            comparer.priceSprites[i] = Art("price" + i);
        comparer.itemNotAvailableSprite = Art("not_sold");
        // The list starts empty, and nothing here adds buttons to it.
        comparer.sortButtons = new List<Button>();
        comparer.sortByDistanceButton = Node("SortByDistance", table.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        EngineHost.AddPersistentListener(comparer.sortByDistanceButton.onClick, comparer.sortByDistance);
        var close = Node("Close", table.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        EngineHost.AddPersistentListener(close.onClick, comparer.CloseNoCb);
        return comparer;
    }

    /// <summary>
    /// Unlike Program.Prefab&lt;T&gt;, this adds only the given components after the RectTransform
    /// and fills no fields.
    /// </summary>
    static GameObject Prefab(string name, params System.Type[] components)
    {
        var prefab = EngineHost.NewPrefab(name, typeof(RectTransform));
        foreach (var type in components)
            prefab.AddComponent(type);
        return prefab;
    }

    /// <summary>
    /// Each texture is blank, so the name is all that tells these sprites apart.
    /// </summary>
    static Sprite Art(string name)
    {
        var sprite = Sprite(16, 16);
        sprite.name = name;
        return sprite;
    }
}
