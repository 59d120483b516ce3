/*
 * Displays one category tab's icon and exposes its description, whose category BuildingMenu uses
 * to filter buildings.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorviVan.UI {
public class BuildingTab : MonoBehaviour, IDataItemDisplay
{
	BuildingTabDescription config;
    public Image icon;

    public BuildingTabDescription Tab {
        get { return config; }
    }

    public System.Object GetData() {
        return config;
    }

    public void SetData(System.Object data) {
        config = (BuildingTabDescription)data;
        // A null description is stored but keeps the old icon.
        if (config == null) {
            return;
        }

        icon.sprite = config.sprite;
    }
}

/// <summary>
/// Serializable so the tab list can be set in the inspector on BuildingMenu.tabs.
/// </summary>
[System.Serializable]
public class BuildingTabDescription
{
	public Sprite sprite;
    public BuildingDescription.Category category;
}
}
