/*
 * One ship's entry in the fleet list. Init binds the entry to a ship by its index in the office's
 * ship list, and sets the name, icon and colour. The three buttons open the route map for that
 * ship, ask to confirm a sale, or show its storage. The hint methods show a hint next to one
 * button and record which one in hintMode. HideHint removes the hint only when asked for that same
 * mode.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class ShipFleetMenuButton : MonoBehaviour
{
    public delegate void ActionCallback();

    public TextMeshProUGUI shipName;
    public Image shipImage;
    public int id;
    ShippingOfficeTileStruct shippingOffice;
    public Button plotRouteButton;
    public Button sellButton;
    public Button seeStorageButton;
    ActionCallback sellCallback;
    MapWindow mapWindow;
   
    /// <summary>
    /// -1 means this entry has not shown a hint; HideHint never resets it.
    /// </summary>
    int hintMode = -1;
    const int CARAVAN_HINT = 0;
    const int SELL_HINT = 1;
    const int STORAGE_HINT = 2;
    public void Init(int _id, ShippingOfficeTileStruct _shippingOffice,ActionCallback _sellCallback,MapWindow w,Sprite shipSprite,Color color) {
        id = _id;
        shippingOffice = _shippingOffice;
        sellCallback = _sellCallback;
        mapWindow = w;
        // _id must be a valid index into availableShipList, since every handler below looks up the
        // ship with it.
        shipName.text = TranslationHandler.Translate(ShipData.ShipTypeToSizeString(shippingOffice.availableShipList[id].shipType));
        shipName.color = color;
        shipImage.sprite = shipSprite;
        shipImage.color = color;
    }

    public void OnClickSetRoutes() {
        mapWindow.Show(true, false, false, id, shippingOffice.availableShipList[id]);
    }

    public void OnClickSell() {
        // The sale pays 40% of the ship price, rounded to an integer: a price of 1234 gives 493.6,
        // which becomes 494.
        ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("sell_ship_message_confirm"),TranslationHandler.Translate(ShipData.ShipTypeToSizeString(shippingOffice.availableShipList[id].shipType)),Mathf.RoundToInt(shippingOffice.availableShipList[id].shipPrice * 0.4f)),TranslationHandler.Translate("confirm_sale"),TranslationHandler.Translate("cancel_purchase"), () => {
            // The payout is computed again from the list entry at id before RemoveShip runs, so it
            // uses this ship's price rather than whatever entry takes that index afterwards.
            Profile.getInstance().activeSession.resources.ChangeMoneyBy(Mathf.RoundToInt(shippingOffice.availableShipList[id].shipPrice * 0.4f));
            shippingOffice.RemoveShip(id);
            // In the fleet menu this callback is its Refresh, which recreates the buttons from the
            // updated list so that each id matches a remaining ship.
            if(sellCallback != null) {
                sellCallback();
            }
        }, null,true);
    }

    public void OnClickStorage() {
        // Opens the ship's main container in a single-storage view at a fixed screen position.
        LocalMapScene.instance.sceneControls.containerControls.ViewSingleStorage(shippingOffice.availableShipList[id].mainShipContainer,new Vector3(636,-200),TranslationHandler.Translate("ship_storage_alternative"));
    }

    public void ShowCaravanRouteHint() {
        hintMode = CARAVAN_HINT;
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, plotRouteButton.transform as RectTransform, plotRouteButton.transform.position, TranslationHandler.Translate("navigate_caravan_header"), TranslationHandler.Translate("navigate_caravan_explanation"), true, new Vector2(0.5f, 0), plotRouteButton.transform as RectTransform, new Vector2(0, 0.5f));
    }

    public void ShowSellHint() {
        hintMode = SELL_HINT;
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, sellButton.transform as RectTransform, sellButton.transform.position, TranslationHandler.Translate("sell_ship_header"), TranslationHandler.Translate("sell_ship_explanation"), true, new Vector2(0.5f, 0), sellButton.transform as RectTransform,new Vector2(0, 0.5f));
    }

    public void ShowStorageHint() {
        hintMode = STORAGE_HINT;
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, seeStorageButton.transform as RectTransform, seeStorageButton.transform.position, TranslationHandler.Translate("ship_storage_alternative"), TranslationHandler.Translate("ship_storage_explanation"), true, new Vector2(0.5f, 0), seeStorageButton.transform as RectTransform, new Vector2(0, 0.5f));
    }

    public void HideHint(int val) {
        // Only hides the hint if it is the one this entry last showed, so a call for a different
        // mode leaves the current hint in place.
        if(hintMode == val) {
            EffectDirector.activeDirector.HideHint();
        }
    }
}
