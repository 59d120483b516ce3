/*
 * Fills the panel with a ship's stats and its installed modules' translated names, one per line,
 * then slides it in over an overlay. Update closes it on cancel, but only while it is open and its
 * menu is the current one.
 */
using Rewired;
using TMPro;
using UnityEngine;

/// <summary>
/// Panel with a ship's stats and installed modules, opened from the world map; cancel or the
/// close button shuts it.
/// </summary>
public class ShipInfoMenu : MonoBehaviour
{
    public Transform menuContainer;
    public GamepadMultiRowMenu menu;
    public ShipStatsDisplay statsDisplay;
    public TextMeshProUGUI modulesText;

    /// <summary>
    /// Also keeps Update from reading inputHandler before Show has set it.
    /// </summary>
    public bool isOpen { get; private set; }
    private Player inputHandler;

    public void Show(ShipData ship)
    {
        isOpen = true;
        inputHandler = ReInput.players.GetPlayer(0);
        statsDisplay.Set(ship, null);
        string modules = "";
        for (int i = 0; i < ship.addonSlots.Length; i++)
        {
            // Empty slots are skipped, so a ship with no modules shows empty text.
            if (ship.addonSlots[i].addon != ShipData.SHIP_ADDON.NONE)
            {
                modules += TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[ship.addonSlots[i].addon].name) + "\n";
            }
        }
        modulesText.text = modules;
        MenuManager.OpenWithOverlay(gameObject, menuContainer.gameObject, menu, new Vector2(0, -1500));
    }

    void Update()
    {
        // Checking the current menu lets a menu opened above this one take the cancel press
        // instead.
        if (isOpen && MenuManager.currentManager.getCurrentMenu() == (MenuManager.Menu)menu && inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
        {
            Close();
        }
    }

    public void Close()
    {
        isOpen = false;
        MenuManager.CloseWithOverlay(gameObject, menuContainer.gameObject, menu, new Vector2(0, -1500));
    }
}
