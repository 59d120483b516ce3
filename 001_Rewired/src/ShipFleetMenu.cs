/*
 * Lists a shipping office's ships as a two-column grid of pooled buttons. Show stores the office,
 * opens the window with its overlay, then calls Refresh. Refresh rebuilds everything: it clears
 * the gamepad menu rows, returns the earlier button objects to the pool, and creates one button
 * per ship. Refresh is also handed to each button as its sell callback, so the grid is rebuilt
 * after a ship is sold.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Rewired;
public class ShipFleetMenu : MonoBehaviour
{
    public Transform menuContainer;
    public GamepadMultiRowMenu menu;
    public TextMeshProUGUI caravanWindowHeader;
    ShippingOfficeTileStruct shippingOffice;
    public List<GameObject> addedObjects = new List<GameObject>();
    public GameObject shiphandlingButtonPrefab;
    public GameObject closeButton;

    public MapWindow map;
    public void Show(ShippingOfficeTileStruct _shippingOffice) {       
        shippingOffice = _shippingOffice;
        MenuManager.OpenWithOverlay(gameObject, menuContainer.gameObject, menu, new Vector2(0, -1500));
        Refresh();
    }

    public void Refresh() {
        menu.ClearButtons();
        // Earlier objects go back to the pool before the list is cleared, so none are left in the
        // scene once their references are dropped.
        for (int i = 0; i < addedObjects.Count; i++) {
            IxnenexPoolManager.Return(addedObjects[i]);
        }
        addedObjects.Clear();      
        // The header shows the current ship count against the office's maximum.
        caravanWindowHeader.text = string.Format(TranslationHandler.Translate("caravan_header"), shippingOffice.availableShipList.Count, shippingOffice.GetMaxShips());
        for (int i = 0; i < shippingOffice.availableShipList.Count; i++) {
            GameObject go = IxnenexPoolManager.CreateAndRescale(shiphandlingButtonPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(menuContainer);
            go.transform.localScale = Vector3.one;
            ShipFleetMenuButton sfmb = go.GetComponent<ShipFleetMenuButton>();
            sfmb.Init(i,shippingOffice, Refresh, map, UILookup.instance.caravanSprites[i],UILookup.instance.caravanColors[i]);
            (go.transform as RectTransform).anchoredPosition = new Vector2((i % 2 == 0 ? -180: 180)  , -170 - (i / 2) * 85);
            // Each pair of ships shares one menu row (i / 2), and each ship adds three buttons, so
            // a row holds up to six.
            menu.Add(sfmb.plotRouteButton,i/2);
            menu.Add(sfmb.sellButton, i/2);
            menu.Add(sfmb.seeStorageButton, i/2);
            addedObjects.Add(go);
        }
        // The close button goes at a row index equal to the current row count, after the ship
        // rows.
        menu.Add(closeButton.GetComponent<Button>(),menu.rows.Length);
    }

    public void Close() {
        MenuManager.CloseWithOverlay(gameObject, menuContainer.gameObject, menu, new Vector2(0, -1500));
    }
}
