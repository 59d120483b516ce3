/*
 * Shows a loading screen while MainMenuScene loads in the background, holding back activation
 * until the player confirms. Awake sets the frame rate, cursor, parallax layers and language, and
 * Start begins the asynchronous load with activation disabled. Update fills the progress bar and
 * swaps it for the any-button panel once loading reaches 0.9. After a button press it opens the
 * language menu if needed, and once a language exists it fades to black and lets the scene
 * activate.
 */
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour {
    AsyncOperation asyncLoad;
    public Image progressBarFront;
    public GameObject anyButtonPanel;
    public Canvas mainCanvas;
    public RectTransform referencePixel;
    /// <summary>
    /// While allowSceneActivation is false, Unity halts an asynchronous load at progress 0.9, so
    /// this value counts as finished.
    /// </summary>
    const float FILL_AMOUNT_DONE = 0.9F;

    public Texture2D gameCursor;

    string preselectedLanguage;
    public LanguageChoiceMenu languageChoiceMenu;
    public ParallaxBackground[] backgrounds;
    public ParallaxBackground[] cloudLayers;
    public Player inputHandler;
    /// <summary>
    /// Set by any button or mouse click while the panel is visible, and never cleared afterwards.
    /// </summary>
    bool buttonPressed;
    /// <summary>
    /// Makes the fade start once instead of on every frame after a language is known.
    /// </summary>
    bool loadInProgress;

	void Awake () {
        // for editor performance benefits
        Application.targetFrameRate = 60;
        inputHandler = ReInput.players.GetPlayer(0);
        Cursor.SetCursor(gameCursor, Vector2.zero, CursorMode.ForceSoftware);
        for (int i = 0; i < this.backgrounds.Length; i++) {
            this.backgrounds[i].Init(new Vector2(-Screen.width/2, Camera.main.orthographicSize), new Vector2(150 + Screen.width / 2, -Camera.main.orthographicSize), false, Color.white, 0);
        }
        // The world position of the reference pixel's transform. Its y becomes the line the cloud
        // layers run along.
        Vector2 screenPixelWorldSize = Camera.main.ScreenToWorldPoint(this.referencePixel.transform.position);
        for (int i = 0; i < this.cloudLayers.Length; i++) {
            this.cloudLayers[i].Init(new Vector2(-Screen.width / 2, screenPixelWorldSize.y), new Vector2(150 + Screen.width / 2, screenPixelWorldSize.y), false, Color.white, 0);
        }
        // A preliminary language takes priority. Otherwise the stored one is read, and an empty
        // result makes languageSelected report false until Profile.preliminaryLanguage gets a
        // value.
        if(Profile.preliminaryLanguage != "")
        {
            needLanguageLoading = false;
            preselectedLanguage = Profile.preliminaryLanguage;
            Debug.Log("Preliminary language selected: " + Profile.preliminaryLanguage);
        } else {
            preselectedLanguage = Profile.PreloadLanguage();
        }
        if (preselectedLanguage != "")
        {

            // When the experimental translation file exists, it is loaded under "en" and the
            // chosen language code is ignored.
            if(File.Exists(Profile.EXPERIMENTAL_TRANSLATION_PATH))
            {
                Debug.Log("Setting experimental file");
                TranslationHandler.getInstance().SetLanguage("en", Profile.EXPERIMENTAL_TRANSLATION_PATH);
            } else
            {
                TranslationHandler.getInstance().SetLanguage(preselectedLanguage);
            }

        }
  
        
	}

    private bool needLanguageLoading = true;

	void Start () {
        // Loading starts with activation held back, so the scene waits at progress 0.9 until the
        // fade callback sets allowSceneActivation.
        asyncLoad = SceneManager.LoadSceneAsync("MainMenuScene");
        asyncLoad.allowSceneActivation = false;

    }
	
	void Update () {
        // Presses only count while the panel is visible, so input given during the progress bar is
        // ignored.
        if(anyButtonPanel.gameObject.activeInHierarchy)
        {
            if (this.inputHandler.GetAnyButton() || ReInput.controllers.Mouse.GetAnyButton())
            {
                this.buttonPressed = true;
            }
        }
        // this is the fail safe in case we hit an invalid screen size and it bricks the game. Could be more tastefully implemented.
        if(Screen.width < 10 || Screen.height < 10)
        {
            Screen.SetResolution(1280, 720, false);
        }

        if (asyncLoad != null)
        {
            // The bar is scaled so a finished load fills it; for example, progress 0.45 / 0.9
            // gives a fill of 0.5.
            progressBarFront.fillAmount = asyncLoad.progress / FILL_AMOUNT_DONE;
            if (sceneLoaded())
            {
                // The progress bar's parent is swapped for the panel only once, because the
                // activeInHierarchy check fails after the first swap.
                if (progressBarFront.gameObject.activeInHierarchy)
                {
                    progressBarFront.transform.parent.gameObject.SetActive(false);
                    anyButtonPanel.gameObject.SetActive(true);
                }
                if (anyButtonPanel.gameObject.activeInHierarchy)
                {
                    // 0: Keyboard, 1: Gamepad
                    if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] != ControllerEngine.CONTROL_TYPE.UNDETERMINED && this.buttonPressed)
                    {
                        anyButtonPanel.gameObject.SetActive(false);
                        // The panel is hidden either way, which sends later frames into the else
                        // branch below. The menu opens only when no language is set and it is not
                        // already showing.
                        if (!this.languageSelected() && !languageChoiceMenu.gameObject.activeInHierarchy)
                        {
                                languageChoiceMenu.Show();
                            
                        }
                    }
                }
                else
                {
                    // Runs every frame once the panel is hidden and waits there until
                    // languageSelected reports a language.
                    if (this.languageSelected() && !loadInProgress)
                    {
                        LoadingIndicator.Show("", -1);
                        loadInProgress = true;
                        SingletonTemplate<Fader>.instance.SetColor(Color.black);
                        SingletonTemplate<Fader>.instance.FadeNormalCallback(this.mainCanvas.transform as RectTransform, 0, 1, 1, true, delegate
                        {
                            // Activation is released only in the fade callback, so the scene
                            // switch happens behind a black screen.
                            asyncLoad.allowSceneActivation = true;
                        });
                    }
                }
            }
        }
    }

    bool sceneLoaded()
    {
        return asyncLoad.progress >= FILL_AMOUNT_DONE;
    }

    bool languageSelected()
    {
        // Profile.preliminaryLanguage is read on every call, because preselectedLanguage is only
        // assigned in Awake.
        return preselectedLanguage != "" || Profile.preliminaryLanguage != "";
    }

    void OnDestroy()
    {
        // Hides the indicator shown when the fade started, once this object is destroyed.
        LoadingIndicator.Hide();
    }
}
