using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Route editor of a caravan on the world map. It lists the route's stops; "next stop" lets the
/// player pick an island on the map (or in the price table), which becomes a stop doing the first
/// thing that island allows. The last stop's action can then be switched among what its island
/// allows, and its detail changed: the good of a trade stop (one hold stack of it) or the weekday
/// a wait stop waits for.
/// </summary>
public class CaravanMenu : MonoBehaviour
{
    public GamepadMultiRowMenu menu;
    public PriceComparer priceComparer;
    public TextMeshProUGUI routeText;
    public TextMeshProUGUI repeatText;

    private ShipData caravan;
    private MapWindow window;
    private Util.VoidCallback onClose;

    /// <summary>
    /// reset returns the map from island picking to the route overview. The map stays the open
    /// menu; this menu's buttons take the gamepad while no island is being picked.
    /// </summary>
    public void Show(ShipData _caravan, Util.VoidCallback _onClose, MapWindow _window, bool reset)
    {
        caravan = _caravan;
        onClose = _onClose;
        window = _window;
        if (caravan.activeCaravanRoute == null)
        {
            caravan.activeCaravanRoute = new ShipRoute();
        }
        if (reset)
        {
            window.SetMapMode(MapWindow.MapMode.CaravanOverview);
        }
        menu.SetInteractable(window.GetMapMode() != MapWindow.MapMode.CaravanIslandChoice);
        RefreshRoute();
    }

    public void ChooseNextStop()
    {
        MusicHolder.instance.PlayButtonConfirm();
        menu.SetInteractable(false);
        window.SetMapMode(MapWindow.MapMode.CaravanIslandChoice);
    }

    /// <summary>
    /// Adds the island as the route's next stop, doing the first action the island allows.
    /// </summary>
    public void SetActiveIsland(int islandIdx)
    {
        MusicHolder.instance.PlayButtonConfirm();
        caravan.activeCaravanRoute.routePoints.Add(NewStop(islandIdx, GetStopTypes(islandIdx)[0], 0));
        RouteChanged();
        window.SetMapMode(MapWindow.MapMode.CaravanOverview);
        menu.SetInteractable(true);
    }

    public void NextAction()
    {
        List<ShipRoute.RoutePoint> points = caravan.activeCaravanRoute.routePoints;
        if (points.Count > 0)
        {
            ShipRoute.RoutePoint last = points[points.Count - 1];
            List<ShipRoute.PointType> types = GetStopTypes(last.targetIslandId);
            points[points.Count - 1] = NewStop(last.targetIslandId, types[(types.IndexOf(last.pointType) + 1) % types.Count], 0);
            RefreshRoute();
        }
    }

    public void NextDetail()
    {
        List<ShipRoute.RoutePoint> points = caravan.activeCaravanRoute.routePoints;
        if (points.Count == 0)
        {
            return;
        }
        ShipRoute.RoutePoint last = points[points.Count - 1];
        if (last is ShipRoute.WaitPoint)
        {
            ShipRoute.WaitPoint wait = (ShipRoute.WaitPoint)last;
            wait.waitDay = (wait.waitDay + 1) % InGameTimer.DAYS_IN_A_WEEK;
        }
        else if (last is ShipRoute.TradeRoutePoint)
        {
            string good = ((ShipRoute.TradeRoutePoint)last).resourcesInvolved.currentItems[0].key;
            points[points.Count - 1] = NewStop(last.targetIslandId, last.pointType, Array.IndexOf(GetGoods(last.targetIslandId, last.pointType), good) + 1);
        }
        RefreshRoute();
    }

    public void ToggleRepeat()
    {
        caravan.activeCaravanRoute.repeating = !caravan.activeCaravanRoute.repeating;
        RefreshRoute();
    }

    public void Close()
    {
        MusicHolder.instance.PlayButtonConfirm();
        menu.SetInteractable(false);
        gameObject.SetActive(false);
        onClose();
    }

    private void RouteChanged()
    {
        RefreshRoute();
        // Redraws the route lines and caravan icons from the changed route.
        window.UpdateCaravanInfo(true);
    }

    private void RefreshRoute()
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;
        string text = "";
        for (int i = 0; i < caravan.activeCaravanRoute.routePoints.Count; i++)
        {
            ShipRoute.RoutePoint point = caravan.activeCaravanRoute.routePoints[i];
            text += (i + 1) + ") " + map.islands[point.targetIslandId].name + ": " + TranslationHandler.Translate("route_" + point.pointType.ToString().ToLower());
            if (point is ShipRoute.WaitPoint)
                text += " " + InGameTimer.GetDayName(((ShipRoute.WaitPoint)point).waitDay);
            else if (point is ShipRoute.TradeRoutePoint)
                text += " " + ((ShipRoute.TradeRoutePoint)point).resourcesInvolved.currentItems[0].amount + " " + TranslationHandler.Translate(((ShipRoute.TradeRoutePoint)point).resourcesInvolved.currentItems[0].key);
            text += "\n";
        }
        routeText.text = text;
        GameSettingsMenu.SetOnOffText(repeatText, "route_repeat", caravan.activeCaravanRoute.repeating);
    }

    /// <summary>
    /// A stop of this type; trade stops carry one hold stack of the goodIdx-th good they can name
    /// (wrapping), a wait stop waits for the week's first day.
    /// </summary>
    private static ShipRoute.RoutePoint NewStop(int islandIdx, ShipRoute.PointType type, int goodIdx)
    {
        switch (type)
        {
            case ShipRoute.PointType.WAIT:
                return new ShipRoute.WaitPoint(islandIdx, 0);
            case ShipRoute.PointType.BUY:
            case ShipRoute.PointType.BUY_UP_TO:
            case ShipRoute.PointType.SELL:
            case ShipRoute.PointType.SELL_DONT_WAIT:
            case ShipRoute.PointType.LOAD:
            case ShipRoute.PointType.LOAD_WAIT_FOR_X:
            case ShipRoute.PointType.UNLOAD_SPECIFIC:
                string[] goods = GetGoods(islandIdx, type);
                int stack = ResourceLoader.GetMaxStackSize(goods[goodIdx % goods.Length]);
                ResourceContainer involved = new ResourceContainer(1);
                involved.Add(goods[goodIdx % goods.Length], stack, stack);
                return new ShipRoute.TradeRoutePoint(islandIdx, type, involved);
            default:
                return new ShipRoute.RoutePoint(islandIdx, type);
        }
    }

    /// <summary>
    /// Buying and selling name the goods the island's trade post trades (it pays nothing for
    /// others); loading and unloading any good.
    /// </summary>
    private static string[] GetGoods(int islandIdx, ShipRoute.PointType type)
    {
        TradePostTileStruct post = Profile.getInstance().activeSession.currentMap.islands[islandIdx].GetFirstTileWithType(IslandTileStruct.TRADEPOST_IDENTIFICATOR) as TradePostTileStruct;
        if (post != null && (type == ShipRoute.PointType.BUY || type == ShipRoute.PointType.BUY_UP_TO || type == ShipRoute.PointType.SELL || type == ShipRoute.PointType.SELL_DONT_WAIT))
            return Array.ConvertAll(post.tradeableItems, item => item.key);
        return Array.ConvertAll(ResourceLoader.activeLoader.defaultResources, good => good.resourceName);
    }

    /// <summary>
    /// What a caravan can do at the island, by its buildings; waiting is possible anywhere.
    /// </summary>
    private static List<ShipRoute.PointType> GetStopTypes(int islandIdx)
    {
        IslandMapStruct island = Profile.getInstance().activeSession.currentMap.islands[islandIdx];
        List<ShipRoute.PointType> types = new List<ShipRoute.PointType>();
        if (island.HasTile(IslandTileStruct.TRADEPOST_IDENTIFICATOR))
            types.AddRange(new[] { ShipRoute.PointType.BUY, ShipRoute.PointType.BUY_UP_TO, ShipRoute.PointType.SELL, ShipRoute.PointType.SELL_DONT_WAIT });
        if (island.HasTile(IslandTileStruct.STORAGE_IDENTIFICATOR))
            types.AddRange(new[] { ShipRoute.PointType.LOAD, ShipRoute.PointType.LOAD_WAIT_FOR_X });
        if (island.HasTile(IslandTileStruct.STORAGE_IDENTIFICATOR) || island.HasTile(IslandTileStruct.MANSION_IDENTIFICATOR))
            types.AddRange(new[] { ShipRoute.PointType.UNLOAD, ShipRoute.PointType.UNLOAD_SPECIFIC });
        if (island.HasTile(IslandTileStruct.INN_IDENTIFICATOR))
            types.Add(ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE);
        if (island.HasTile(IslandTileStruct.MARKET_IDENTIFICATOR))
            types.Add(ShipRoute.PointType.BAZAAR_SELL);
        if (island.HasTile(IslandTileStruct.SHIPWRECK_IDENTIFICATOR))
            types.Add(ShipRoute.PointType.UNLOAD_WHEAT);
        if (island.HasTile(IslandTileStruct.LAKE_FISH_IDENTIFICATOR) || island.HasTile(IslandTileStruct.WATER_TOWER_IDENTIFICATOR))
            types.Add(ShipRoute.PointType.TAKE_WATER);
        if (island.HasTile(IslandTileStruct.WATER_TOWER_IDENTIFICATOR))
            types.Add(ShipRoute.PointType.DELIVER_WATER);
        types.Add(ShipRoute.PointType.WAIT);
        return types;
    }
}
