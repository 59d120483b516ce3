/*
 * Shows a save slot's mode description followed by its gold, or a start-new-game prompt when no
 * game has started.
 */
using TMPro;
using UnityEngine;

public class ProfileInfoDisplay : MonoBehaviour
{
	public TextMeshProUGUI info;

	public void Refresh(GameSession data)
	{
		// A null session or a game that has not started shows only the prompt and returns.
		if (data == null || !data.gameStarted)
		{
			info.text = TranslationHandler.Translate("start_new_game");
			return;
		}
		if (data.currentMap.gamemodeSettings.wincondition != null)
		{
			// Multi-story campaigns with the "CO" flag get the deprecated indicator added in front
			// of the description.
			if (data.currentMap.gamemodeSettings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE && data.hasFlag("CO"))
			{
				info.text = TranslationHandler.TranslateRichText("deprecated_indicator") + " " + TranslationHandler.Translate(data.currentMap.gamemodeSettings.wincondition.getModeDescription(data));
			}
			else
			{
				info.text = TranslationHandler.Translate(data.currentMap.gamemodeSettings.wincondition.getModeDescription(data));
			}
		}
		else
		{
			info.text = TranslationHandler.Translate("infinite_mode");
		}
		TextMeshProUGUI textMeshProUGUI = info;
		// The gold line is appended in every started case, whichever description was chosen.
		textMeshProUGUI.text = textMeshProUGUI.text + "\n" + string.Format(TranslationHandler.Translate("game_gold"), data.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
	}
}
