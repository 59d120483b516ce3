using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Icon of a caravan on the world map (the map moves it to the caravan's position). It faces the
/// way the caravan travels; in the caravan overview a click selects its caravan.
/// </summary>
public class CaravanMapShip : MonoBehaviour, IPointerClickHandler
{
    private ShipData ship;
    private MapWindow window;
    private int colorIdx;
    private float lastX;

    public void Init(ShipData _ship, MapWindow _window, int _colorIdx)
    {
        ship = _ship;
        window = _window;
        colorIdx = _colorIdx;
        lastX = ship.mapPosition.x;
    }

    void Update()
    {
        if (ship.mapPosition.x != lastX)
        {
            transform.localScale = new Vector3(ship.mapPosition.x < lastX ? -1f : 1f, 1f, 1f);
            lastX = ship.mapPosition.x;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (window.GetMapMode() == MapWindow.MapMode.CaravanOverview)
        {
            window.SetCaravanData(ship, colorIdx);
        }
    }
}
