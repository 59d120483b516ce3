/*
 * Holds the sandbox start options and shows them as translated text: starting ship, gold and
 * maintenance multiplier are indexes into fixed tables, and two toggles drive the stablePrices and
 * freeFF flags. Gamepad left and right input picks which index to cycle from the menu's current
 * row, and every swap wraps its index and calls Refresh. ConfirmStart reads the current selections
 * into a new session, assigns it a generated w by h map and sets its tutorial step before loading
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;
public class SandboxSetupMenu : MonoBehaviour {
    /// <summary>
    /// Both indexes start at 1, so the menu opens on a maintenance multiplier of 1 and 150 starting
    /// gold.
    /// </summary>
    int maintenanceIdx = 1;
    int goldIdx = 1;
    public GamepadMultiRowMenu menu;
    /// <summary>
    /// Index 0 gives a multiplier of 0.
    /// </summary>
    [HideInInspector] static readonly int[] MAINTENANCE_MULTIPLIER = new int[] { 0, 1, 2, 4 };
    [HideInInspector] static readonly int[] GOLD_CHOICES = new int[] { 50, 150, 500, 1000 };

    [HideInInspector] static readonly ShipData.SHIP_TYPE[] POSSIBLE_SHIPS = new ShipData.SHIP_TYPE[] {
        ShipData.SHIP_TYPE.STARTER,
        ShipData.SHIP_TYPE.TINY,
        ShipData.SHIP_TYPE.VERY_SMOL,
        ShipData.SHIP_TYPE.SMOL,
        ShipData.SHIP_TYPE.MEDIUM
    };
    [HideInInspector] public int w;
    [HideInInspector] public int h;
    public TextMeshProUGUI shipText;
    public TextMeshProUGUI maintenanceText;
    public TextMeshProUGUI goldText;
    public ModeSetupMenu modeMenu;
    public GameMap.MapSettings mapSettings;
    public Toggle priceToggle;
    public Toggle freeFFToggle;
    public bool stablePrices = true;
    /// <summary>
    /// Defaults to 0, so the first ship in POSSIBLE_SHIPS is selected at first.
    /// </summary>
    int shipidx;
    public bool freeFF;
    public void Refresh() {
        // Each line fills a translated template with the value at the current index, so this must
        // run after any index change to keep the text in step.
        shipText.text = string.Format(TranslationHandler.Translate("starting_ship"), TranslationHandler.Translate(ShipData.ShipTypeToSizeString(POSSIBLE_SHIPS[shipidx])));
        goldText.text = string.Format(TranslationHandler.Translate("starting_gold"), GOLD_CHOICES[goldIdx]);
        maintenanceText.text = string.Format(TranslationHandler.Translate("maintenance_cost_multiplier"), MAINTENANCE_MULTIPLIER[maintenanceIdx]);
    }

    public void Cancel() {
        modeMenu.CloseSandbox();
    }

    public void OnStablePricesToggle() {
        // The value is the inverse of the toggle: a checked toggle means prices are not stable.
        stablePrices = !priceToggle.isOn;
    }

    /// <summary>
    /// Only flips the toggle; stablePrices changes only when OnStablePricesToggle runs.
    /// </summary>
    public void TogglePrices() {
        priceToggle.isOn = !priceToggle.isOn;
    }
    public void OnFFToggle() {
        freeFF = freeFFToggle.isOn;
    }
    public void ToggleFF() {
        freeFFToggle.isOn = !freeFFToggle.isOn;
    }

    public void ConfirmStart() {
        MenuManager.AttemptClose(menu);
        // PrepareNewSession has to come first, because the following lines all work on the
        // activeSession it prepares.
        Profile.getInstance().PrepareNewSession(modeMenu.activeGameIndex,stablePrices, new GameSession.SessionSettings(POSSIBLE_SHIPS[shipidx], GOLD_CHOICES[goldIdx],stablePrices, MAINTENANCE_MULTIPLIER[maintenanceIdx],freeFF));
        Profile.getInstance().activeSession.AssignMap(MapGenerator.Generate(w, h, mapSettings));
        Profile.getInstance().activeSession.gameStarted = true;
        // When replaying the tutorial the session starts at the intro step; otherwise the tutorial
        // is marked fully over.
        if(modeMenu.replayTutorial) {
            Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.START_SHOW_INTRO, false);
        }
        else {
            Profile.getInstance().activeSession.flagList.Add("SD");//means that we played sandbox!
            Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, false);
        }
        modeMenu.StartLoading();
    }
    public void NextGold() {
        SwapGold(1);
    }
    public void NextShip() {
        SwapShip(1);
    }
    public void NextMaintenance() {
        SwapMaintenance(1);
    }
    public void SwapGold(int dx) {
        goldIdx += dx;
        // Wraps at both ends: with four choices, index 3 plus 1 gives 4 and becomes 0, and 0 minus
        // 1 gives -1 and becomes 3.
        if (goldIdx >= GOLD_CHOICES.Length)
            goldIdx = 0;
        else if (goldIdx < 0)
            goldIdx = GOLD_CHOICES.Length - 1;
        Refresh();
    }
    public void SwapShip(int dx) {
        shipidx += dx;
        if (shipidx >= POSSIBLE_SHIPS.Length)
            shipidx = 0;
        else if (shipidx < 0)
            shipidx = POSSIBLE_SHIPS.Length - 1;
        Refresh();
    }
    public void SwapMaintenance(int dx) {
        maintenanceIdx += dx;
        if (maintenanceIdx >= MAINTENANCE_MULTIPLIER.Length)
            maintenanceIdx = 0;
        else if (maintenanceIdx < 0)
            maintenanceIdx = MAINTENANCE_MULTIPLIER.Length - 1;
        Refresh();
    }
    public void OnLeft() {      
        // Row 0 cycles the ship, row 1 the gold and row 2 the maintenance multiplier; any other
        // row does nothing.
        if(menu.GetYIndex() == 0) {
            SwapShip(-1);
            return;
        }
        if(menu.GetYIndex() == 1) {
            SwapGold(-1);
            return;
        }
        if (menu.GetYIndex() == 2) {
            SwapMaintenance(-1);
            return;
        }
    }
    public void OnRight() {      
        // Same row mapping as OnLeft, stepping forward instead of back.
        if(menu.GetYIndex() == 0) {
            SwapShip(1);
            return;
        }
        if(menu.GetYIndex() == 1) {
            SwapGold(1);
            return;
        }
        if (menu.GetYIndex() == 2) {
            SwapMaintenance(1);
            return;
        }
    }
}
