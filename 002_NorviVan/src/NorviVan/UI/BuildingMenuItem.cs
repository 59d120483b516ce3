/*
 * A list entry for one building, showing its menu sprite, cost and translated name, tinted with
 * disabledColor when the session's money is below the cost. The tint is set only in SetData, so it
 * reflects money at the time the data was assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace NorviVan.UI {
public class BuildingMenuItem : MonoBehaviour, IDataItemDisplay
{
	BuildingDescription building;
    public Color disabledColor;
    public Image image;
    public TMP_Text priceLabel;
    public TMP_Text nameLabel;

    public BuildingDescription Building {
        get { return building; }
    }

    public System.Object GetData() {
        return building;
    }

    public void SetData(System.Object data) {
        building = (BuildingDescription)data;
        // A null item is stored but leaves the previous visuals in place.
        if (building == null) {
            return;
        }

        image.sprite = building.MenuSprite;
        if (Profile.GetSession().money < building.cost) {
            image.color = disabledColor;
        } else {
            image.color = Color.white;
        }

        priceLabel.text = string.Format("{0}", building.cost);
        // The name label is optional on this prefab.
        if(nameLabel)
        {
            nameLabel.text = TranslationHandler.Translate(building.id);
        }
    }
}
}
