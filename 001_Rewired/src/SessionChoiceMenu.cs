using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Save-slot chooser of the main menu, on the same object as its menu. A started slot continues
/// in the scene it was saved in; an empty slot goes on to the new game setup.
/// </summary>
public class SessionChoiceMenu : MonoBehaviour
{
	public GamepadMultiRowMenu profileSelectionMenu;
	// One per save slot, in slot order.
	public ProfileInfoDisplay[] slotDisplays;
	public ModeSetupMenu modeSetupMenu;
	public MainMenuScene mainMenuScene;
	public Canvas mainCanvas;

	void OnEnable()
	{
		Profile profile = Profile.getInstance();
		for (int i = 0; i < slotDisplays.Length; i++)
		{
			slotDisplays[i].Refresh(profile.sessions[i]);
		}
	}

	public void SelectSlot(int index)
	{
		MusicHolder.instance.PlayButtonConfirm();
		Profile profile = Profile.getInstance();
		if (profile.sessions[index].gameStarted)
		{
			profile.SetSession(index);
			string scene = profile.activeSession.currentScreen == GameSession.CURRENT_SCREEN.ISLAND ? "MapScene" : "NavigationScene";
			LoadingIndicator.Show(TranslationHandler.Translate("loading"));
			Fader.instance.SetColor(Color.black);
			MusicHandler.currentHandler.FadeOutMusic(0.5f);
			Fader.instance.FadeNormalCallback(mainCanvas.transform as RectTransform, 0f, 1f, 1f, true, delegate ()
			{
				SceneManager.LoadSceneAsync(scene);
			});
			return;
		}
		modeSetupMenu.activeGameIndex = index;
		MenuManager.CloseWithOverlay(transform.parent.gameObject, transform.GetChild(0).gameObject, profileSelectionMenu, new Vector2(0f, -1500f), delegate ()
		{
			MenuManager.OpenWithOverlay(modeSetupMenu.gameObject, modeSetupMenu.transform.GetChild(0).gameObject, modeSetupMenu.menu, new Vector2(0f, -1500f), delegate ()
			{
				modeSetupMenu.menu.selectionIndicator.gameObject.SetActive(true);
				modeSetupMenu.menu.RefreshIndicator();
			});
			modeSetupMenu.menu.selectionIndicator.gameObject.SetActive(false);
		}, 0.33f);
	}

	public void Back()
	{
		MusicHolder.instance.PlayButtonConfirm();
		mainMenuScene.BackToMainMenu(transform.parent.gameObject, transform.GetChild(0).gameObject, profileSelectionMenu, true);
	}
}
