/*
 * Fills and opens the building picker. Show rebuilds a grid of pooled BuildTileButtons, one for
 * each entry in BuildingRequirements.POSSIBLE_BUILDINGS whose check does not return
 * WRONG_ISLAND_TYPE. Each button gets its sprite, check result and the caller's build callback,
 * and MenuManager then opens the panel with an overlay. Close is public and also fires from the Y
 * special button in Update. It runs at most once per Show because of actionTaken.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;
using Random = UnityEngine.Random;

public class BuildTileMenu : MonoBehaviour
{
    public GamepadMultiRowMenu buildingMenu;
    public GameObject buildingButtonPrefab;
    public Button exitButton;
    public TextMeshProUGUI header;
    public int buttons_per_row = 5;
    public RectTransform buildingButtonContainer;

    private Player inputHandler;

    /// <summary>
    /// Set by Close and reset by Show, so repeated close requests in between do nothing.
    /// </summary>
    bool actionTaken = false;

    [System.Serializable]
    public struct BuildingSpriteStruct
    {
        public string buildingName;
        public Sprite buildingSprite;
    }

    public BuildingSpriteStruct[] possibleBuildingButtonImages;


    /// <summary>
    /// Passed to MenuManager both when opening and when closing the overlay.
    /// </summary>
    static readonly Vector2 HiddenPos = new Vector2(0, -1024);


    public void Show(BuildTileButton.OnBuildRequest buildRequest)
    {
        gameObject.SetActive(true);
        inputHandler = ReInput.players.GetPlayer(0);
        actionTaken = false;

        Profile profile = Profile.getInstance();
        // The selection indicator stays at zero scale while the menu is rebuilt and opened; the
        // open callback sets it back to full scale.
        buildingMenu.selectionIndicator.transform.localScale = Vector3.zero;
        buildingMenu.ClearButtons(false, false);
        Util.ReturnAllChildren(buildingButtonContainer);

        header.text = string.Format(TranslationHandler.Translate("build_header"), profile.activeSession.currentMap.islands[profile.activeSession.islandId].tiles.Count, profile.activeSession.GetMaxBuildTiles());

        int i = 0;
        int row = -1;
        // i counts only the buildings shown, so skipped entries leave no gaps in the grid.
        foreach (KeyValuePair<string, BuildingRequirements> building in BuildingRequirements.POSSIBLE_BUILDINGS)
        {
            BuildingRequirements.CheckResult reason = building.Value.Check(profile);

            if (reason.reason != BuildingRequirements.CheckResult.reasonType.WRONG_ISLAND_TYPE)
            {

                Button buildButton = IxnenexPoolManager.Create(buildingButtonPrefab, Vector3.zero, Quaternion.identity).GetComponent<Button>();
                row = i / buttons_per_row;
                buildingMenu.Add(buildButton, row);

                // A row is split into buttons_per_row + 2 slots, and buttons sit at slots 1 to
                // buttons_per_row. With a width of 700 and 5 per row, each slot is 100, so i = 7
                // lands in row 1, column 2, at x 300 and y -50 - 70 = -120.
                float width = (buildingMenu.transform as RectTransform).sizeDelta.x / (buttons_per_row + 2);

                buildButton.transform.SetParent(buildingButtonContainer);
                buildButton.transform.localScale = Vector3.one;
                buildButton.image.rectTransform.anchoredPosition = new Vector2(width * (i % buttons_per_row + 1), -50 - (((int)(i / buttons_per_row)) * 70));


                // Linear search by name; with no match sp stays null and Init is given a null
                // sprite.
                Sprite sp = null;
                for (int k = 0; k < possibleBuildingButtonImages.Length; k++)
                {
                    if (possibleBuildingButtonImages[k].buildingName == building.Key)
                    {
                        sp = possibleBuildingButtonImages[k].buildingSprite;
                        break;
                    }
                }

                buildButton.GetComponent<BuildTileButton>().Init(building.Key, reason, buildRequest, sp);

                i += 1;
            }
        }
        // The exit button goes on its own row below the last grid row; if no building was shown,
        // row is still -1 and it lands in row 0.
        buildingMenu.Add(exitButton, row + 1);

        MenuManager.OpenWithOverlay(gameObject, buildingMenu.gameObject, buildingMenu, HiddenPos,
        () => //opencallback
        {
            buildingMenu.selectionIndicator.transform.localScale = Vector3.one;

        });

    }
    private void Update()
    {

        // inputHandler is assigned in Show, which also activates this object.
        if (!actionTaken && inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
        {
            Close();
        }
    }
    /// <summary>
    /// Turns off menu input, hides the indicator and closes through MenuManager, passing 0.33f
    /// among its arguments.
    /// </summary>
    public void Close()
    {
        if (!actionTaken)
        {
            HideHint();
            buildingMenu.interactable = false;
            actionTaken = true;
            buildingMenu.selectionIndicator.transform.localScale = Vector3.zero;
            MenuManager.CloseWithOverlay(gameObject, buildingMenu.gameObject, buildingMenu, HiddenPos, null, 0.33f, true, true);
        }

    }
    public void HideHint()
    {
        EffectDirector.activeDirector.HideHint();
    }


}
