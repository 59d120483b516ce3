/*
 * Drives the main menu scene. It opens the main menu with an overlay, turns button hovers into
 * vertical offsets of decorative elements, and routes to settings, to session selection or, for
 * the very first game, straight into a freshly generated map. Menus switch by closing one through
 * MenuManager and opening the next in the close callback, with the selection indicator hidden
 * until the opening animation ends. Music, frame cap and cursor come from the saved profile in
 * Start.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;
using Rewired;
using UnityEngine.EventSystems;

public class MainMenuScene : MonoBehaviour {
	/// <summary>
	/// Static, so it survives scene reloads; the first Start clears it.
	/// </summary>
	public static bool firstLaunch = true;
	public GamepadMultiRowMenu earlyAccessMenu;
	public GamepadMultiRowMenu mainMenu;
	public GamepadMultiRowMenu sessionSelectionMenu;
	public SettingsMenu settingsMenu;
	public LanguageChoiceMenu languageMenu;
	public TextMeshProUGUI languageText;
	public SamePositionRandomFloat[] verticalAdjustableElements;
	public Canvas mainCanvas;

	public RawImage leftBorder;

	public RawImage rightBorder;

	private static Vector2 MAIN_MENU_POS = new Vector2(300f, -130f);
	private const float MAIN_MENU_X = 300f;
	private const float MAIN_MENU_Y = -130f;
	private const float SHIP_ADJUST_TIME = 0.85f;
	public GameObject[] buttonsToHideOnConsoles;
	private int prevIndex;
	public static MainMenuScene instance;
	public float maxAdjustment = 20f;

	public void Adjust(int index, int maxIndex) {
		for (var i = 0; i < verticalAdjustableElements.Length; i++) {
			// Element i moves by -index*10*(i+1)/count over 0.25 s. With three elements and index
			// 2, the offsets are about -6.7, -13.3 and -20, so later elements move further.
			verticalAdjustableElements[i].AdjustBasePosBy(0f, -index * 10 * (i + 1) / (float)verticalAdjustableElements.Length, 0.25f);
		}

		prevIndex = index;
	}

	void Update() {
	}



	void Awake() {
		LoadingIndicator.Hide();
		Debug.Log("Resolution: " + Screen.currentResolution.width + ":" + Screen.currentResolution.height);
		

		instance = this;
		this.mainMenu.selectionIndicator.gameObject.SetActive(false);
		// The translated string is a format pattern whose placeholder receives the current
		// language.
		languageText.text = string.Format(TranslationHandler.Translate("current_language"), TranslationHandler.getInstance().language);
	}

	// Use this for initialization
	void Start() {
		// The profile settings serve as the MusicHandler interface, so connecting first makes
		// PlayMusic honour the saved music switch and volume.
		MusicHandler.currentHandler.Connect(Profile.getInstance().settings);
		MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.mainmenuSoundtrack, 1f, true, 0.5f);

		if (firstLaunch) {
			firstLaunch = false;
			this.OpenMenu();
			Application.targetFrameRate = Settings.FRAMERATE_CAPS[Profile.getInstance().settings.frameLimitIndex];
			if (Profile.getInstance().settings.hardwareCursor) {
				// A null texture returns to the default system cursor.
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
			}
		} else {
			this.OpenMenu();
			Application.targetFrameRate = Settings.FRAMERATE_CAPS[Profile.getInstance().settings.frameLimitIndex];
			if (Profile.getInstance().settings.hardwareCursor) {
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
			}
		}
	}




	public void CloseEAMenu() {
		MenuManager.CloseWithOverlay(earlyAccessMenu.transform.parent.gameObject, earlyAccessMenu.gameObject, earlyAccessMenu, new Vector2(0f, -1500f), OpenMenu, 0.33f);
	}

	public void OpenMenu() {
		// The menu slides from y -1500 to MAIN_MENU_POS. The indicator stays scaled to zero until
		// the slide ends, and the crash-backup prompt appears only after it.
		MenuManager.OpenWithOverlay(mainMenu.gameObject, mainMenu.transform.GetChild(0).gameObject, mainMenu, new Vector2(MAIN_MENU_X, -1500f), () => {
			mainMenu.selectionIndicator.transform.localScale = Vector3.one;
			mainMenu.RefreshIndicator();
			mainMenu.RepositionIndicator();
			if (Profile.getInstance().restoreBackup) {
				// Only the yes answer is wired to RestoreBackup.
				ModalMenu.currentMenu.Show(TranslationHandler.Translate("crash_happened_backup_found"),
					TranslationHandler.Translate("restore_backup_yes"),
					TranslationHandler.Translate("restore_backup_no"),
						  RestoreBackup);
			}
		}, MAIN_MENU_POS);
		mainMenu.selectionIndicator.transform.localScale = Vector3.zero;

		// Hovering any of the first three buttons in column 0 passes its row to Adjust.
		mainMenu.GetButtonObject(0, 0).GetComponent<MultirowMenuButton>().buttonHovered = ButtonSelected;
		mainMenu.GetButtonObject(0, 1).GetComponent<MultirowMenuButton>().buttonHovered = ButtonSelected;
		mainMenu.GetButtonObject(0, 2).GetComponent<MultirowMenuButton>().buttonHovered = ButtonSelected;
	}

	public void RestoreBackup() {
		Profile.getInstance().RestoreEmergencyBackup();
		// Load's result decides only which message is logged.
		if (Profile.getInstance().Load()) {
			Debug.Log("Emergency backup restored");
		} else {
			Debug.Log("Backup file corrupt, could not restore it");
		}
	}

	public void ButtonSelected(int x, int y) {
		Adjust(y, 2);
	}



	public void ExitGame() {
		Profile.getInstance().Save(true);
		MusicHolder.instance.PlayButtonConfirm();
		Profile.Quit();
	}




	public void SelectSession() {
		MusicHolder.instance.PlayButtonConfirm();
		// The first element slides 240 to the right over SHIP_ADJUST_TIME. Halfway through it
		// becomes the last sibling, so it draws above the others; BackToMainMenu reverses both.
		verticalAdjustableElements[0].AdjustBasePosBy(240, 0f, SHIP_ADJUST_TIME);
		DOTween.Sequence().AppendInterval(0.85f / 2f).OnComplete(() => {
			verticalAdjustableElements[0].transform.SetAsLastSibling();
		});

		MenuManager.CloseWithOverlay(mainMenu.gameObject, mainMenu.transform.GetChild(0).gameObject, mainMenu, new Vector2(300f, -1500f), () => {
			// Once a first game has been started, the player chooses a session. Otherwise a new
			// session is created with a 10 by 10 map and a MultipleConditions(4) win condition,
			// and MapScene loads after the fade to black.
			if (Profile.getInstance().startedFirstGame) {
				MenuManager.OpenWithOverlay(sessionSelectionMenu.transform.parent.gameObject, sessionSelectionMenu.transform.GetChild(0).gameObject, sessionSelectionMenu, new Vector2(0f, -1500f), () => {
					sessionSelectionMenu.selectionIndicator.gameObject.SetActive(true);
					sessionSelectionMenu.RefreshIndicator();
				});
				sessionSelectionMenu.selectionIndicator.gameObject.SetActive(false);
			} else {
				Profile.getInstance().startedFirstGame = true;
				MusicHolder.instance.PlayButtonConfirm();

				GameMap.MapSettings newSettings = new GameMap.MapSettings();
				newSettings.wincondition = new MultipleConditions(4);
				Profile.getInstance().PrepareNewSession(0, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER));
				Profile.getInstance().activeSession.AssignMap(MapGenerator.Generate(10, 10, newSettings));
				Profile.getInstance().activeSession.gameStarted = true;
				LoadingIndicator.Show(TranslationHandler.Translate("loading"));
				Fader.instance.SetColor(Color.black);
				MusicHandler.currentHandler.FadeOutMusic();
				Fader.instance.FadeNormalCallback(mainCanvas.transform as RectTransform, 0, 1f, fadeIn: true, FadeDone: () => {
					// Loading begins only after the fade completes, so the switch happens on a
					// black screen.
					SceneManager.LoadSceneAsync("MapScene");
				});
			}
		});
	}

	public void OpenSettings() {
		MusicHolder.instance.PlayButtonConfirm();
		MenuManager.CloseWithOverlay(mainMenu.gameObject, mainMenu.transform.GetChild(0).gameObject, mainMenu, new Vector2(300f, -1500f), () => {
			MenuManager.OpenWithOverlay(settingsMenu.gameObject, settingsMenu.menu.gameObject, settingsMenu.menu, new Vector2(0f, -1500f), () => {
				settingsMenu.menu.selectionIndicator.gameObject.SetActive(true);
				// CloseSettings becomes the settings menu's close callback, which returns here
				// through BackToMainMenu.
				settingsMenu.Init(CloseSettings);


				settingsMenu.menu.RefreshIndicator();
			});
			settingsMenu.menu.selectionIndicator.gameObject.SetActive(false);

		});
	}

	public void CloseSettings() {
		MusicHolder.instance.PlayButtonConfirm();
		BackToMainMenu(settingsMenu.gameObject, settingsMenu.menu.gameObject, settingsMenu.menu, false);
	}

	public void BackToMainMenu(GameObject closedMenuOverlay, GameObject menuContainer, GamepadMultiRowMenu closedMenu, bool revertShip) {
		// Undoes the SelectSession slide: moving elements 1 and 2 last puts them back above
		// element 0 halfway through the return.
		if (revertShip) {
			verticalAdjustableElements[0].AdjustBasePosBy(0, 0f, SHIP_ADJUST_TIME);
			DOTween.Sequence().AppendInterval(0.85f / 2f).OnComplete(() => {
				verticalAdjustableElements[1].transform.SetAsLastSibling();
				verticalAdjustableElements[2].transform.SetAsLastSibling();
			});
		}
		MenuManager.CloseWithOverlay(closedMenuOverlay, menuContainer, closedMenu, new Vector2(0, -1500), () => {
			MenuManager.OpenWithOverlay(mainMenu.gameObject, mainMenu.transform.GetChild(0).gameObject, mainMenu, new Vector2(300f, -1500f), () => {
				mainMenu.selectionIndicator.gameObject.SetActive(true);
				mainMenu.RefreshIndicator();
			}, MAIN_MENU_POS);
			mainMenu.selectionIndicator.gameObject.SetActive(false);

		});
	}

	public void ChooseLanguage() {
		languageMenu.Show(() => {
			// The language picked in the menu is applied only when the menu calls back.
			TranslationHandler.getInstance().SetLanguage(Profile.preliminaryLanguage);
		});
	}

	void OnDestroy() {
	}

	public void OpenDiscord() {
		Application.OpenURL("https://discordapp.com/invite/example-invite");
	}

	public void OpenYoutube() {
		Application.OpenURL("https://www.youtube.com/c/ExampleStudio");
	}

	public void OpenTwitter() {
		Application.OpenURL("https://twitter.com/ExampleStudio");
	}
}
