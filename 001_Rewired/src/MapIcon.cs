using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Island marker of the world map. It shows the island's icon and name and reports, with the
/// island id: the ship entering or leaving its trigger area (entry/leave), the pointer hovering it
/// (selected/deselected) and clicks.
/// </summary>
public class MapIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public int id;
    public Image icon;
    public TextMeshProUGUI nameText;

    private Action<int> onEntry, onLeave, onSelected, onDeselected, onClick;

    public void Init(int _id, string islandName, Sprite iconSprite, Action<int> _onEntry, Action<int> _onLeave, Action<int> _onSelected, Action<int> _onDeselected, Action<int> _onClick)
    {
        id = _id;
        nameText.text = islandName;
        icon.sprite = iconSprite;
        onEntry = _onEntry;
        onLeave = _onLeave;
        onSelected = _onSelected;
        onDeselected = _onDeselected;
        onClick = _onClick;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<ShipIcon>() != null)
        {
            onEntry(id);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.GetComponent<ShipIcon>() != null)
        {
            onLeave(id);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onSelected(id);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onDeselected(id);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick(id);
    }
}
