using TMPro;
using UnityEngine;

/// <summary>
/// Route editor of a caravan on the world map. It lists the route's stops; "next stop" lets the
/// player pick an island on the map (or in the price table), which becomes a stop doing what that
/// island allows: store the cargo at a storage or mansion, supply an inn or the chicken, sell at a
/// market, take water at a lake or deliver it to a water tower.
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
    /// reset returns the map from island picking to the route overview.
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
        RefreshRoute();
    }

    public void ChooseNextStop()
    {
        MusicHolder.instance.PlayButtonConfirm();
        window.SetMapMode(MapWindow.MapMode.CaravanIslandChoice);
    }

    /// <summary>
    /// Adds the island as the route's next stop; an island where a caravan can do nothing is
    /// refused.
    /// </summary>
    public void SetActiveIsland(int islandIdx)
    {
        IslandMapStruct island = Profile.getInstance().activeSession.currentMap.islands[islandIdx];
        ShipRoute.PointType stopType;
        if (!GetStopType(island, out stopType))
        {
            MusicHolder.instance.PlayButtonCancel();
            return;
        }
        MusicHolder.instance.PlayButtonConfirm();
        caravan.activeCaravanRoute.routePoints.Add(new ShipRoute.RoutePoint(islandIdx, stopType));
        RouteChanged();
        window.SetMapMode(MapWindow.MapMode.CaravanOverview);
    }

    public void RemoveLastStop()
    {
        ShipRoute route = caravan.activeCaravanRoute;
        if (route.routePoints.Count > 0)
        {
            route.routePoints.RemoveAt(route.routePoints.Count - 1);
            route.currentPointTarget = Mathf.Min(route.currentPointTarget, route.routePoints.Count);
            RouteChanged();
        }
    }

    public void ToggleRepeat()
    {
        caravan.activeCaravanRoute.repeating = !caravan.activeCaravanRoute.repeating;
        RefreshRoute();
    }

    public void Close()
    {
        MusicHolder.instance.PlayButtonConfirm();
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
            text += (i + 1) + ") " + map.islands[point.targetIslandId].name + ": " + TranslationHandler.Translate("route_" + point.pointType.ToString().ToLower()) + "\n";
        }
        routeText.text = text;
        GameSettingsMenu.SetOnOffText(repeatText, "route_repeat", caravan.activeCaravanRoute.repeating);
    }

    private static bool GetStopType(IslandMapStruct island, out ShipRoute.PointType stopType)
    {
        if (island.HasTile(IslandTileStruct.STORAGE_IDENTIFICATOR) || island.HasTile(IslandTileStruct.MANSION_IDENTIFICATOR))
            stopType = ShipRoute.PointType.UNLOAD;
        else if (island.HasTile(IslandTileStruct.INN_IDENTIFICATOR))
            stopType = ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE;
        else if (island.HasTile(IslandTileStruct.MARKET_IDENTIFICATOR))
            stopType = ShipRoute.PointType.BAZAAR_SELL;
        else if (island.HasTile(IslandTileStruct.SHIPWRECK_IDENTIFICATOR))
            stopType = ShipRoute.PointType.UNLOAD_WHEAT;
        else if (island.HasTile(IslandTileStruct.LAKE_FISH_IDENTIFICATOR))
            stopType = ShipRoute.PointType.TAKE_WATER;
        else if (island.HasTile(IslandTileStruct.WATER_TOWER_IDENTIFICATOR))
            stopType = ShipRoute.PointType.DELIVER_WATER;
        else
        {
            stopType = ShipRoute.PointType.WAIT;
            return false;
        }
        return true;
    }
}
