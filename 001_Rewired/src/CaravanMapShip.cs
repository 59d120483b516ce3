using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Icon of a caravan on the world map. It glides to its caravan's map position and faces the way
/// it travels; in the caravan overview a click selects its caravan.
/// </summary>
public class CaravanMapShip : MonoBehaviour, IPointerClickHandler
{
    private const float GLIDE_SPEED = 200f;

    private ShipData ship;
    private MapWindow window;
    private int colorIdx;

    public void Init(ShipData _ship, MapWindow _window, int _colorIdx)
    {
        ship = _ship;
        window = _window;
        colorIdx = _colorIdx;
    }

    void Update()
    {
        RectTransform rt = transform as RectTransform;
        float dx = ship.mapPosition.x - rt.anchoredPosition.x;
        if (dx != 0f)
        {
            Vector3 scale = rt.localScale;
            rt.localScale = new Vector3(dx < 0f ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x), scale.y, scale.z);
        }
        rt.anchoredPosition = Vector2.MoveTowards(rt.anchoredPosition, ship.mapPosition, GLIDE_SPEED * Time.deltaTime);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (window.GetMapMode() == MapWindow.MapMode.CaravanOverview)
        {
            window.SetCaravanData(ship, colorIdx);
        }
    }
}
