/*
 * Backs one button in the building menu. Init stores the building key, the requirement check
 * result, the build callback and the sprite, and makes the button interactable when the check
 * passed. OnSelect shows a hint for that building: a cost hint filled with its costs and current
 * resources, or an error hint with the reason it can't be built. OnPress hands the key to the
 * stored callback only when the check passed and the island still has room for another tile.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class BuildTileButton : MonoBehaviour
{
    MultirowMenuButton button;
    public string building_key;
    public Image buttonImage;
    public BuildingRequirements.CheckResult reason;
    OnBuildRequest onBuildRequest;

    public delegate void OnBuildRequest(string building_key);

    public void Init(string _building_key, BuildingRequirements.CheckResult _reason, OnBuildRequest _buildRequest, Sprite buttonSprite)
    {
        buttonImage.sprite = buttonSprite;

        button = GetComponent<MultirowMenuButton>();
        building_key = _building_key;
        reason = _reason;
        onBuildRequest = _buildRequest;
        // Only the OK case touches interactable; for any other result the Button keeps whatever
        // state it already had.
        if (reason.reason == BuildingRequirements.CheckResult.reasonType.OK)
        {
            GetComponent<Button>().interactable = true;

        }
    }

    public void OnSelect()
    {
        GameObject hint = null;
        string reason_content = "";
        switch (reason.reason)
        {
            case BuildingRequirements.CheckResult.reasonType.OK:

                // For a buildable entry the cost hint prefab is created here. The else branch
                // below initialises its ResourceCostHint with the title, a formatted description,
                // the building's costs, the session resources and the ship container.
                hint = EffectDirector.activeDirector.ShowHint(
                    EffectDirector.activeDirector.resourceCostHintPrefab,
                    transform.parent as RectTransform,
                    transform.parent.position,
                    TranslationHandler.Translate(building_key),
                    TranslationHandler.Translate("find_blueprints_first"),
                    true,
                    new Vector2(0, 0.5f),
                    transform.parent.transform.parent.transform as RectTransform,
                    new Vector2(0.5f, 0),
                    true
                );
                break;
            case BuildingRequirements.CheckResult.reasonType.QUEST_FLAG_MISSING:
                // reason_content starts empty, so += here gives the same text as plain assignment.
                reason_content += TranslationHandler.Translate("technology_not_available_yet");
                break;
            case BuildingRequirements.CheckResult.reasonType.ALREADY_PRESENT:
                reason_content = TranslationHandler.Translate("can_have_only_one_building");
                break;
            case BuildingRequirements.CheckResult.reasonType.REQUIRED_BUILDING_MISSING:

                // reason.message is translated on its own and placed into the build_building_first
                // format string.
                reason_content = string.Format(TranslationHandler.Translate("build_building_first"), TranslationHandler.Translate(reason.message));
                break;
        }
        // Any other reason, including ones without a case above, still gets an error hint; its
        // body is empty when no case set reason_content.
        if (reason.reason != BuildingRequirements.CheckResult.reasonType.OK)
        {
            hint = EffectDirector.activeDirector.ShowHint(
                    EffectDirector.activeDirector.errorHintPrefab,
                    transform.parent as RectTransform,
                    transform.parent.position,
                    TranslationHandler.Translate(building_key),
                    reason_content,
                    true,
                    new Vector2(0, 0.5f),
                    transform.parent.transform.parent.transform as RectTransform,
                    new Vector2(0.5f, 0),
                    true
                );

            return;
        }
        else
        {
            Debug.Log("Showing resource cost hint");
            // hint is the cost hint created in the OK case. The description fills
            // build_building_desc with the translation of the key plus "_desc".
            hint.GetComponent<ResourceCostHint>().Init(
               TranslationHandler.Translate(building_key),
               string.Format(TranslationHandler.Translate("build_building_desc"), TranslationHandler.Translate(building_key + "_desc")),
               BuildingRequirements.POSSIBLE_BUILDINGS[building_key].costs,
               Profile.getInstance().activeSession.resources,
               Profile.getInstance().activeSession.getPlayerShip().mainShipContainer
            );
        }
    }
    /// <summary>
    /// Presses on entries whose check failed are ignored. With GetMaxBuildTiles() at 6 and 6 tiles
    /// already on the current island, the callback is skipped and a toast shows the
    /// cant_build_anymore text instead.
    /// </summary>
    public void OnPress()
    {
        if (reason.reason == BuildingRequirements.CheckResult.reasonType.OK)
        {
            Profile profile = Profile.getInstance();
            if (profile.activeSession.currentMap.islands[profile.activeSession.islandId].tiles.Count < profile.activeSession.GetMaxBuildTiles())
            {
                onBuildRequest(building_key);
            }
            else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_build_anymore_buildings_on_this_island"), false, false);
            }
        }
    }
}
